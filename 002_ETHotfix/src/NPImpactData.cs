/*
 * Runs one skill effect as an action node in an NPBehave tree and reports Success, Failed or
 * Progress from a small state value that an async task moves forward. On its first tick the node
 * either starts DoImpact or, when the tree's data holds a "TraverseTask" list, adds itself to that
 * list for DoMultiTask to replay later against each target and position. DoImpact sends work
 * through DoTarget, which awaits the logic-side Execute and, on a battlefield that is not logic,
 * also starts D_Execute under a reference count on the skill release. Helpers keep the "Targets",
 * "CacheTargets", "ImpactTarget" and "Target" entries of the tree data and the release's
 * "SkillTargets" in step, and compare values for conditions.
 */
using System.Collections.Generic;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// Base for effect nodes: subclasses override Execute/D_Execute and the Is* flags, and all
    /// share the tree's DData blackboard for targets and position.
    /// </summary>
    [System.Serializable]
    public abstract class NPImpactData : ANPActionData
    {
        public ETRuntimeTree RuntimeTree => OwnerRuntimeTree as ETRuntimeTree;
        public BaseBattleField BattleField => RuntimeTree.BattleField;
        /// <summary>
        /// Unlike the other shortcuts, this one tolerates a null or non-ETRuntimeTree owner and
        /// then yields BattleType.None.
        /// </summary>
        public BattleType BattleType => RuntimeTree?.BattleType ?? BattleType.None;
        public long ReleaseId => RuntimeTree.ReleaseId;
        public bool UnAvailable => RuntimeTree.UnAvailable;
        /// <summary>
        /// When true the node runs at once even while a "TraverseTask" list is open, instead of
        /// queuing itself.
        /// </summary>
        protected virtual bool IsTraverseNode => false;
        /// <summary>
        /// Read by DoMultiTask: when true, the "Position" left by this task becomes the start
        /// position of the next queued task.
        /// </summary>
        protected virtual bool IsChangePos => false;
        /// <summary>
        /// Read by DoMultiTask: when true, the "Targets" this task leaves in DData replace the
        /// target array used by the following queued tasks.
        /// </summary>
        protected virtual bool IsChangeTargets => false;

        /// <summary>
        /// When set and IsArray is false, the effect hits the tree's own SubUnit rather than any
        /// target list.
        /// </summary>
        protected bool IsSelfTarget;

        /// <summary>
        /// Id of the last runtime tree seen by ResetOnNewTree, so OnStop runs only once per new
        /// tree.
        /// </summary>
        private long m_TreeId;

        /// <summary>
        /// 正在运行节点改变了时需要重置
        /// </summary>
        protected void ResetOnNewTree()
        {
            var runtimeTree = RuntimeTree;
            // A null tree leaves the stored id unchanged and skips OnStop.
            if (runtimeTree != null && m_TreeId != runtimeTree.Id)
            {
                m_TreeId = runtimeTree.Id;
                OnStop();
            }
        }

        /// <summary>
        /// Binds OnFunc2 as the node's tick delegate; NPBehave calls it with isStop true when the
        /// node is being stopped.
        /// </summary>
        public override System.Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            Func2 = OnFunc2;
            return Func2;
        }

        private Action.Result OnFunc2(bool isStop)
        {
            var result = OnFunc2Core(isStop);
            return result;
        }

        /// <summary>
        /// Each tick reads m_FuncState: 0 idle, 1 DoImpact running, 2 finished true, 3 finished
        /// false; terminal results go through SetResult, which resets it to 0.
        /// </summary>
        private Action.Result OnFunc2Core(bool isStop)
        {
            // A stop request clears per-run state and reports Success without calling RequestStop.
            if (isStop)
            {
                OnStop();
                SetFuncState(0);
                return Action.Result.Success;
            }
            // A release that is no longer available fails the node, and SetResult then also stops
            // the tree.
            if (UnAvailable)
            {
                return SetResult(Action.Result.Failed);
            }
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            if(m_FuncState == 0)
            {
                OnInit();
                // Traversal nodes skip the lookup so they always run directly; other nodes defer
                // when a list exists.
                var taskList = IsTraverseNode ? null : runtimeTree.DData.Query<List<NPImpactData>>("TraverseTask");
                if (taskList != null)
                {
                    // The queued entry is whatever Copy returns, which is this same instance
                    // unless a subclass overrides it.
                    taskList.Add(Copy());
                    return SetResult(Action.Result.Success);
                }
                SetFuncState(1);
                // DoImpact may finish synchronously and set state 2 or 3, so the checks below can
                // report the result on this same tick.
                DoImpact().Coroutine();
            }
            if (m_FuncState == 2)
            {
                return SetResult(Action.Result.Success);
            }
            if (m_FuncState == 3)
            {
                return SetResult(Action.Result.Failed);
            }
            return Action.Result.Progress;
        }

        /// <summary>
        /// Base returns the instance itself, so repeated queuing shares its fields; subclasses that
        /// keep per-run state override it.
        /// </summary>
        protected virtual NPImpactData Copy()
        {
            return this;
        }

        protected virtual void OnInit() { }
        protected virtual void OnStop() { }

        /// <summary>
        /// Runs the effect once and writes the outcome into m_FuncState for the next tick to read.
        /// </summary>
        protected async ETVoid DoImpact()
        {
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            var battleField = runtimeTree.BattleField;
            bool result;
            if (UnAvailable)
            {
                result = false;
            }
            else
            {
                // The release id is captured before awaiting so a later release can be detected.
                long releaseID = ReleaseId;
                if (!IsArray && IsSelfTarget)
                    result = await DoTarget(battleField, releaseID, runtimeTree.SubUnit);
                else
                {
                    var targets = runtimeTree.DData.Query<LongArray>("Targets");
                    result = await DoArray(battleField, releaseID, targets);
                }
                // A different id after the await means the skill was released again; the stale
                // result is dropped and the state is left alone.
                if (releaseID != ReleaseId)
                    return;
            }
            // Only a still-running node records its result; a stop during the await has already
            // reset the state to 0.
            if (m_FuncState == 1)
                SetFuncState(result ? 2 : 3);
        }

        /// <summary>
        /// Holds one reference on the release while the presentation task runs, so the release data
        /// stays alive until it finishes.
        /// </summary>
        protected async ETTask DoSub(BaseBattleField battleField, ETTask<bool> task, long releaseID)
        {
            battleField.SkillRelease.RefRetain(releaseID, 1);
            await task;
            // When the release became unavailable meanwhile, the method returns without releasing
            // that reference.
            if (UnAvailable)
                return;
            battleField.SkillRelease?.RefRelease(releaseID);
        }

        /// <summary>
        /// For Success or Failed on a live tree, resets the state to 0; Failed also calls OnStop
        /// and, unless isStop is false, asks the whole tree to stop. Progress passes through
        /// untouched.
        /// </summary>
        protected virtual Action.Result SetResult(Action.Result result, bool isStop = true)
        {
            if (result == Action.Result.Success || result == Action.Result.Failed)
            {
                var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
                if (!runtimeTree.IsDisposed)
                {
                    SetFuncState(0);
                    if (result == Action.Result.Failed)
                    {
                        OnStop();
                        if (isStop)
                            runtimeTree.RequestStop();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Written only through SetFuncState, with values 0 to 3 as used in OnFunc2Core.
        /// </summary>
        private int m_FuncState;
        private void SetFuncState(int state)
        {
            m_FuncState = state;
        }

        /// <summary>
        /// 是否是目标列表的bullet
        /// </summary>
        public virtual bool IsArray => false;

        /// <summary>
        /// When ImpactTarget is set, a non-array effect hits only the single unit stored under
        /// "Target" and ignores the array; IsArray effects always use the array.
        /// </summary>
        public virtual ETTask<bool> DoArray(
            BaseBattleField battleField,
            long releaseID,
            LongArray targets)
        {
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            if (!IsArray && runtimeTree.DData.QueryBoolean("ImpactTarget"))
            {
                long id = runtimeTree.DData.QueryLong("Target");
                return DoTarget(battleField, releaseID, battleField.GetUnit(id));
            }
            return DoArrayCore(battleField, releaseID, targets);
        }

        /// <summary>
        /// Runs DoTarget on each target in order and stops at the first false; a null or empty
        /// array counts as success.
        /// </summary>
        private async ETTask<bool> DoArrayCore(
            BaseBattleField battleField,
            long releaseID,
            LongArray targets)
        {
            if (targets == null || targets.Length <= 0)
            {
                return true;
            }
            int len = targets.Length;
            for (int i = 0; i < len; i++)
            {
                // The array can be disposed by other code while an earlier target is awaited; the
                // loop then logs and reports success instead of reading freed data.
                if (targets.Array == null)
                {
                    Log.Error($"[{RuntimeTree?.SkillConfig?.Id}]尝试使用释放的数组 ");
                    return true;
                }
                // GetUnit may return null for a missing id, and that null is passed on to DoTarget
                // unchanged.
                bool result = await DoTarget(battleField, releaseID, battleField.GetUnit(targets[i]));
                if (!result)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The returned task is only the logic-side Execute; the presentation-side D_Execute runs
        /// beside it unawaited and cannot change the result.
        /// </summary>
        public ETTask<bool> DoTarget(
            BaseBattleField battleField,
            long releaseID,
            SubUnit target)
        {
            // On a non-logic battlefield D_Execute is started under DoSub, with the current
            // ReleaseId property as its reference key.
            if (!battleField.IsLogic)
            {
                DoSub(battleField, D_Execute(battleField, releaseID, target), ReleaseId).Coroutine();
            }
            return Execute(battleField, releaseID, target);
        }

        /// <summary>
        /// Ready-made completed true task for overrides that have nothing to await.
        /// </summary>
        protected static async ETTask<bool> TrueTask()
        {
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// Like DoArrayCore but calls Execute directly: no D_Execute and no check for a released
        /// array; a null array succeeds.
        /// </summary>
        public async ETTask<bool> ExecuteArray(
            BaseBattleField battleField,
            long releaseID,
            LongArray targets)
        {
            if (targets == null)
            {
                return true;
            }
            int len = targets.Length;
            for (int i = 0; i < len; i++)
            {
                bool result = await Execute(battleField, releaseID, battleField.GetUnit(targets[i]));
                if (!result)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Default logic effect does nothing and succeeds; subclasses override it.
        /// </summary>
        public virtual async ETTask<bool> Execute(
            BaseBattleField battleField,
            long releaseID,
            SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }
        /// <summary>
        /// Presentation counterpart of ExecuteArray: awaits D_Execute per target and stops at the
        /// first false.
        /// </summary>
        public virtual async ETTask<bool> D_ExecuteArray(
            BaseBattleField battleField,
            long releaseID,
            LongArray targets)
        {
            if (targets == null)
            {
                return true;
            }
            int len = targets.Length;
            for (int i = 0; i < len; i++)
            {
                bool result = await D_Execute(battleField, releaseID, battleField.GetUnit(targets[i]));
                if (!result)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Default presentation effect does nothing and succeeds.
        /// </summary>
        public virtual async ETTask<bool> D_Execute(
            BaseBattleField battleField,
            long releaseID,
            SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// Default of null means the effect lists no models; the same holds for the getters below.
        /// </summary>
        public virtual List<string> GetAllModels()
        {
            return null;
        }

        public virtual List<string> GetAllBullets()
        {
            return null;
        }

        public virtual List<string> GetSkins()
        {
            return null;
        }

        public virtual List<int> GetUnits()
        {
            return null;
        }

        public virtual Dictionary<int, Dictionary<string, string>> GetSkinUnits()
        {
            return null;
        }
        /// <summary>
        /// Routes to the cached or the live target list; either callee takes ownership of the
        /// array.
        /// </summary>
        protected void SetTargets(bool isCache, LongArray array, bool isAdd = false, bool canRepeat = false)
        {
            if (isCache)
                SetCacheSkillTargets(array, isAdd);
            else
                SetSkillTargets(array, isAdd);
        }

        /// <summary>
        /// The array is always consumed: it is disposed, merged then disposed, or stored as
        /// "Targets"; callers must not use it afterwards.
        /// </summary>
        protected void SetSkillTargets(LongArray array, bool isAdd = false, bool canRepeat = false)
        {
            // On an unavailable release the incoming array is disposed so nothing leaks.
            if (UnAvailable)
            {
                array?.Dispose();
                return;
            }
            var runtimeTree = RuntimeTree;
            // In add mode a null input becomes a fresh array from LongArray.Create(1) so the merge
            // below has something to iterate.
            if (isAdd && array == null)
            {
                array = LongArray.Create(1);
            }
            // Puts the pending single target at the front; a "Target" of 0 or below is ignored.
            if (isAdd && runtimeTree.DData.QueryBoolean("ImpactTarget"))
            {
                long target = runtimeTree.DData.QueryLong("Target");
                if (target > 0)
                {
                    if (canRepeat || !array.Contains(target))
                        array.Insert(0, target);
                }
            }
            var data = runtimeTree.DData;
            var targets = data.Query<LongArray>("Targets");
            // Example with isAdd: Targets [5,7], array [7,9], Target 3 with ImpactTarget gives
            // array [3,7,9]; merging adds 3 and 9, skips 7, so Targets becomes [5,7,3,9].
            if (targets != null)
            {
                if (isAdd)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array[i] > 0)
                        {
                            if (canRepeat || !targets.Contains(array[i]))
                                targets.Add(array[i]);
                        }
                    }
                    // After the swap the merged old list is what gets stored and the incoming
                    // array is the one disposed; without isAdd the old list itself is disposed and
                    // replaced.
                    var tmp = targets;
                    targets = array;
                    array = tmp;
                }
                targets.Dispose();
            }
            // With isAdd false and a null array this clears "Targets", and "SkillTargets" below
            // becomes null.
            data.Set("Targets", array);
            var releaseData = BattleField.SkillRelease.Get(ReleaseId);
            var skillTargets = releaseData.Query<LongArray>("SkillTargets");
            if (skillTargets != null)
            {
                skillTargets.Dispose();
            }
            // The release keeps its own copy so later disposal of the tree's "Targets" does not
            // affect it; the old copy is disposed first.
            releaseData.Set("SkillTargets", array?.Copy());
            releaseData.SetBoolean("IsUpdateTargets", true);
            data.SetBoolean("ImpactTarget", false);
        }

        /// <summary>
        /// Same ownership and merge rules as SetSkillTargets but for "CacheTargets", with no
        /// single-target insertion and no release data update.
        /// </summary>
        protected void SetCacheSkillTargets(LongArray array, bool isAdd = false, bool canRepeat = false)
        {
            if (UnAvailable)
            {
                array?.Dispose();
                return;
            }
            var runtimeTree = RuntimeTree;
            if (isAdd && array == null)
            {
                array = LongArray.Create(1);
            }
            var data = runtimeTree.DData;
            var targets = data.Query<LongArray>("CacheTargets");
            if (targets != null)
            {
                if (isAdd)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array[i] > 0)
                        {
                            if (canRepeat || !targets.Contains(array[i]))
                                targets.Add(array[i]);
                        }
                    }
                    var tmp = targets;
                    targets = array;
                    array = tmp;
                }
                targets.Dispose();
            }
            data.Set("CacheTargets", array);
        }

        /// <summary>
        /// Adds or removes the target's id in the "RecordUnits" set of the release data chosen by
        /// isMain; a null target, an unavailable release or missing release data do nothing.
        /// </summary>
        protected void RecordUnit(SubUnit target, bool isRecord, bool isMain = false)
        {
            if (target == null || UnAvailable)
                return;
            DData releaseData = RuntimeTree.GetReleaseData(isMain);
            if (releaseData == null)
                return;
            HashSet<long> units = releaseData.Query<HashSet<long>>("RecordUnits");
            // The set is created only when recording, so removing from a release that never
            // recorded anything is a no-op.
            if (isRecord)
            {
                if (units == null)
                {
                    units = new HashSet<long>();
                    releaseData.Set("RecordUnits", units);
                }
                units.Add(target.Id);
            }
            else
            {
                if (units != null)
                    units.Remove(target.Id);
            }
        }

        /// <summary>
        /// Replays the queued "TraverseTask" effects in order, from the same start position,
        /// against either targets or the single targetId, then decrements "TraverseTaskCount" and
        /// calls endAction.
        /// </summary>
        protected async ETTask DoMultiTask(long targetId, bool isSingle, LongArray targets = null, System.Action endAction = null)
        {
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            // Taking the array out of "Targets" gives this method sole ownership, so a queued task
            // calling SetSkillTargets will not dispose it.
            if(targets != null)
            {
                var tc = runtimeTree.DData.Query<LongArray>("Targets");
                if(tc != null && tc == targets)
                {
                    runtimeTree.DData.Set("Targets", null);
                }
            }
            var taskList = runtimeTree.DData.Query<List<NPImpactData>>("TraverseTask");
            if (taskList != null)
            {
                // Removing the list first lets the replayed nodes run directly instead of queuing
                // themselves again.
                runtimeTree.DData.Remove("TraverseTask");
                long releaseID = runtimeTree.ReleaseId;
                var battleField = runtimeTree.BattleField;
                // One reference keeps the release alive for the whole replay; it is released after
                // the loop.
                runtimeTree.BattleField.SkillRelease.RefRetain(releaseID, 1);
                var lastPos = runtimeTree.DData.QueryFix3("Position");
                for (int i = 0; i< taskList.Count; i++)
                {
                    // Each task starts from lastPos, so a task that moves the position affects
                    // later ones only when its IsChangePos is true.
                    runtimeTree.SetPosition(lastPos);
                    bool result;
                    if (!IsArray && IsSelfTarget)
                        result = await taskList[i].DoTarget(battleField, releaseID, runtimeTree.SubUnit);
                    else
                    {
                        // With an array, ImpactTarget is cleared so DoArray walks it; without one,
                        // targetId is set as the single "Target" for DoArray to hit.
                        if (targets != null)
                        {
                            runtimeTree.DData.SetBoolean("ImpactTarget", false);
                        }
                        else
                        {
                            runtimeTree.DData.SetLong("Target", targetId);
                            runtimeTree.DData.SetBoolean("ImpactTarget", true);
                        }
                        result = await taskList[i].DoArray(battleField, releaseID, targets);
                    }
                    // Ends the replay on the first failure, an unavailable release or a
                    // re-release; this early return also skips the RefRelease, the count decrement
                    // and endAction.
                    if (!result || UnAvailable || releaseID != runtimeTree.ReleaseId)
                    {
                        targets?.Dispose();
                        return;
                    }
                    if (taskList[i].IsChangePos)
                        lastPos = runtimeTree.DData.QueryFix3("Position");
                    // The task's new "Targets" are taken out of DData and owned here, and the
                    // previous array is disposed.
                    if (taskList[i].IsChangeTargets)
                    {
                        if(targets != null)
                            targets.Dispose();
                        targets = runtimeTree.DData.Query<LongArray>("Targets");
                        runtimeTree.DData.Set("Targets", null);
                    }
                }
                // Restores ImpactTarget as the caller asks before giving back the reference.
                runtimeTree.DData.SetBoolean("ImpactTarget", isSingle);
                runtimeTree.BattleField.SkillRelease.RefRelease(runtimeTree.ReleaseId);
            }
            if(targets != null)
                targets.Dispose();
            runtimeTree.DData.AddInt("TraverseTaskCount", -1);
            endAction?.Invoke();
        }

        /// <summary>
        /// Prefers the single "Target" when ImpactTarget is set, otherwise the first array entry;
        /// returns null when neither gives a unit.
        /// </summary>
        public SubUnit GetFirstTarget(BaseBattleField battleField, LongArray targets)
        {
            SubUnit subUnit = null;
            if (RuntimeTree.DData.QueryBoolean("ImpactTarget"))
            {
                long id = RuntimeTree.DData.QueryLong("Target");
                subUnit = battleField.GetUnit(id);
            }
            else
            {
                if (targets != null && targets.Length > 0)
                {
                    subUnit = battleField.GetUnit(targets[0]);
                }
            }
            return subUnit;
        }

        /// <summary>
        /// Compares value to targetValue with the named operator; an unknown operator name returns
        /// false.
        /// </summary>
        protected virtual bool CheckIntValue(string opt, int value, int targetValue)
        {
            switch (opt)
            {
                case "Equal":
                    return value == targetValue;
                case "NoEqual":
                    return !(value == targetValue);
                case "Greater":
                    return value > targetValue;
                case "Smaller":
                    return value < targetValue;
                case "GreaterEqual":
                    return value >= targetValue;
                case "SmallerEqual":
                    return value <= targetValue;
                // True on positive multiples: targetValue 3 passes values 3, 6, 9.
                case "EveryN":
                    return value > 0 && targetValue > 0 && value % targetValue == 0;
                // Divides by targetValue + 1: targetValue 2 passes values 3, 6, 9; a targetValue
                // of -1 makes the modulus divide by zero, which throws.
                case "EveryNNext":
                    return value > 0 && (value % (targetValue + 1)) == 0;
            }
            return false;
        }

        protected virtual bool CheckLongValue(string opt, long value, long targetValue)
        {
            switch (opt)
            {
                case "Equal":
                    return value == targetValue;
                case "NoEqual":
                    return !(value == targetValue);
                case "Greater":
                    return value > targetValue;
                case "Smaller":
                    return value < targetValue;
                case "GreaterEqual":
                    return value >= targetValue;
                case "SmallerEqual":
                    return value <= targetValue;
                case "EveryN":
                    return value > 0 && targetValue > 0 && value % targetValue == 0;
                case "EveryNNext":
                    return value > 0 && (value % (targetValue + 1)) == 0;
            }
            return false;
        }

        /// <summary>
        /// Fixed-point version in which Equal and NoEqual use GlobalConstant.Fix64TOLERANCE, so a
        /// difference exactly equal to it satisfies neither.
        /// </summary>
        protected virtual bool CheckValue(string opt, Fix64 value, Fix64 targetValue)
        {
            switch (opt)
            {
                case "Equal":
                    return Fix64.Abs(value - targetValue) < GlobalConstant.Fix64TOLERANCE;
                case "NoEqual":
                    return Fix64.Abs(value - targetValue) > GlobalConstant.Fix64TOLERANCE;
                case "Greater":
                    return value != targetValue && value - targetValue > -GlobalConstant.Fix64TOLERANCE;
                case "Smaller":
                    return value != targetValue && value - targetValue < GlobalConstant.Fix64TOLERANCE;
                // The ordered-or-equal checks widen by the tolerance, so a value just below the
                // target still counts as GreaterEqual.
                case "GreaterEqual":
                    return value - targetValue >= -GlobalConstant.Fix64TOLERANCE;
                case "SmallerEqual":
                    return value - targetValue <= GlobalConstant.Fix64TOLERANCE;
                case "EveryN":
                    return value > 0 && targetValue > 0 && value % targetValue == (Fix64)0;
                case "EveryNNext":
                    return value > 0 && (value % (targetValue + 1)) == (Fix64)0;
            }
            return false;
        }

        /// <summary>
        /// Only Equal and NoEqual apply to booleans; any other operator returns false.
        /// </summary>
        protected virtual bool CheckBoolValue(string opt, bool value, bool targetValue)
        {
            switch (opt)
            {
                case "Equal":
                    return value == targetValue;
                case "NoEqual":
                    return !(value == targetValue);
            }
            return false;
        }
    }
}
