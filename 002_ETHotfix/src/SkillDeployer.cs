/*
 * Drives one skill's release from a cast request to its final cleanup, using a trigger, a target
 * selector and a chain of impact effects built from the skill config, or a behaviour tree when the
 * config names one. ReleaseSkill and ReleaseSkillEx split a cast into waves and combo hits, create
 * a release data record per hit through CreateReleaseData, and hand each to DeploySkill. DoDeploy
 * then runs SkillInit, OnStart, OnInvoke and OnAfter in that order, stopping at the first false
 * result. Release records live in BattleField.SkillRelease and are reference counted, with
 * sub-releases holding a reference on their main release. Nearly every await is followed by an
 * UnAvailable check because the release can end while a step is pending.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// 技能布置器组件
    /// 是技能释放过程可变部分的抽象
    /// </summary>
    [HideInHierarchy]
    public class SkillDeployer : BattleComponent
    {
        /// <summary>
        /// Maps a SkillDeployerType config string to its resolved Type and is shared by all
        /// instances. Create reads and fills it under a lock, and a lookup that finds no type is
        /// stored as well, so each name is resolved only once.
        /// </summary>
        private static Dictionary<string, Type> s_SkillDeployCache = new Dictionary<string, Type>();

        public SkillData SkillData;

        /// <summary>
        /// One-shot lock set by LockTarget. ReleaseSkillEx takes it into a local and clears the
        /// field, so it affects only the next cast.
        /// </summary>
        protected SubUnit m_Target;
        /// <summary>
        /// Locked target array held by this component until ReleaseSkillEx hands it to the release
        /// data. LockTargets and OnDisposed dispose any array still held here.
        /// </summary>
        protected LongArray m_Targets;
        /// <summary>
        /// GlobalConstant.DefaultFix3 means no locked position. ReleaseSkill uses any other value
        /// once and then resets the field.
        /// </summary>
        protected Fix3 m_SkillPos;
        /// <summary>
        /// Created by Init from SkillTriggerType. Until then it is null, and every trigger check
        /// below returns false.
        /// </summary>
        protected ATrigger ATrigger;
        protected ASelector m_Selector;
        /// <summary>
        /// Pooled array filled by Init in config order. Every loop is bounded by m_ImpactLength,
        /// and ReleaseComp returns the array to Pools.
        /// </summary>
        protected AImpactEffect[] m_Impacts;
        protected int m_ImpactLength;

        /// <summary>
        /// When not null or empty, each impact method runs a behaviour tree instead of the
        /// m_Impacts chain.
        /// </summary>
        protected string m_BehaviourId;

        /// <summary>
        /// Binds to the parent, which must be a SkillData, and clears per-skill state. Init must
        /// still run before the trigger, selector and impacts exist.
        /// </summary>
        public virtual void Awake()
        {
            SkillData = GetParent<SkillData>();
            m_ImpactLength = 0;
            m_BehaviourId = null;
            m_SkillPos = GlobalConstant.DefaultFix3;
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            // Drops trigger, selector and impacts first, then disposes any locked target array
            // that no cast has taken yet.
            ReleaseComp();

            if (m_Targets != null)
            {
                m_Targets.Dispose(); m_Targets = null;
            }
            m_Target = null;
            m_SkillPos = GlobalConstant.DefaultFix3;
        }

        /// <summary>
        /// Only a non-instant trigger is disposed with the SkillData; an instant one is just
        /// dropped. The impact array goes back to the pool and the length is set to zero, so later
        /// loops see no impacts.
        /// </summary>
        private void ReleaseComp()
        {
            if (ATrigger != null && !ATrigger.IsInstant)
            {
                ATrigger.Dispose(SkillData);
            }

            ATrigger = null;
            m_Selector = null;
            if (m_Impacts != null)
            {
                Pools.Release(m_Impacts);
                m_Impacts = null;
                m_ImpactLength = 0;
            }
        }

        /// <summary>
        /// Rebuilds trigger, selector and impacts from SkillData.Config. ReleaseComp runs first so
        /// that Init can be called again on the same component without keeping the previous trigger
        /// or pooled array. Impacts are created in config order, which is the order they later run
        /// in.
        /// </summary>
        public void Init()
        {
            ReleaseComp();

            var skillTriType = SkillData.Config.SkillTriggerType;
            ATrigger = SkillDeployerFactory.CreateTrigger(skillTriType);
            ATrigger.Init(SkillData);
            m_Selector = SkillDeployerFactory.CreateSelector(SkillData.Config.SelectorType);

            m_ImpactLength = SkillData.Config.ImpactEffects.Length;
            // With zero configured effects, m_Impacts stays null. The impact methods treat this as
            // nothing to do, and DeploySkill treats it as a config error unless a behaviour id is
            // set.
            if (m_ImpactLength > 0)
            {
                m_Impacts = Pools.GetArray<AImpactEffect>(m_ImpactLength);
                for (int i = 0; i < m_ImpactLength; i++)
                {
                    m_Impacts[i] = SkillDeployerFactory.CreateImpact(SkillData.Config.ImpactEffects[i]);
                }
            }

            m_BehaviourId = SkillData.Config.BehaviorId;
        }

        public bool UnAvailable(long releaseID)
        {
            // True when the battlefield is gone or BattleField reports the release as no longer
            // usable. It is checked after awaits because a release can end while a step is
            // pending.
            return BattleField == null || BattleField.UnAvailableSkill(releaseID);
        }

        /// <summary>
        /// 主动技基础检查
        /// </summary>
        public bool IsBaseCheck(bool isAuto)
        {
            // The null-conditional with ?? false makes the check fail before Init has created a
            // trigger.
            return ATrigger?.BaseCheck(SkillData, isAuto) ?? false;
        }

        /// <summary>
        /// 主动技基础触发检查
        /// </summary>
        public bool IsBaseTrigger(bool isAuto = true)
        {
            return ATrigger?.BaseTrigger(SkillData, isAuto) ?? false;
        }

        /// <summary>
        /// 主动技触发检查
        /// </summary>
        public bool IsTrigger(bool isAuto)
        {
            if (ATrigger == null)
            {
                return false;
            }
            // Passive skills (RefTriggerType above zero) and BattleCheck triggers pass this
            // active-skill check only when their Other data sets IncludeSelfTrigger; without that
            // flag the check fails for them.
            if (SkillData.Config.RefTriggerType > 0
                || SkillData.Config.SkillTriggerType == "BattleCheck")
            {
                if (!SkillData.Other.QueryBoolean("IncludeSelfTrigger", false))
                {
                    return false;
                }
            }
            return ATrigger?.Trigger(SkillData, isAuto) ?? false;
        }

        /// <summary>
        /// 被动技触发检查
        /// </summary>
        public bool IsRefTrigger(bool isAuto = true)
        {
            // Proxy skills always pass, without consulting the trigger.
            if (SkillData.Config.IsProxy)
            {
                return true;
            }

            // Skills with RefTriggerType 0 never pass the passive check.
            if (ATrigger == null || SkillData.Config.RefTriggerType == 0)
            {
                return false;
            }
            var skillTriType = SkillData.Config.SkillTriggerType;
            if (string.IsNullOrEmpty(skillTriType) || skillTriType == "Common")
            {
                // TriggerValue caps how often a Common passive fires. For example, with
                // TriggerValue 3 the check fails once NormalCount reaches 3, and a TriggerValue of
                // 0 means no cap.
                if (SkillData.Config.TriggerValue > 0 && SkillData.NormalCount >= SkillData.Config.TriggerValue)
                {
                    return false;
                }
                return ATrigger.BaseTrigger(SkillData, isAuto);
            }

            // 子类型处理
            return ATrigger?.Trigger(SkillData, isAuto) ?? false;
        }

        /// <summary>
        /// 选择目标
        /// </summary>
        public virtual LongArray GetSelectTargets(long releaseID)
        {
            // Returns null when the release has ended or no selector exists. A non-null array
            // belongs to the caller, and DoInvoke disposes it after use.
            if (UnAvailable(releaseID))
            {
                return null;
            }
            return m_Selector?.SelectTargets(SkillData, releaseID);
        }

        /// <summary>
        /// Impacts one target as a detached task for ImpactTargetsArrayNoWait. It takes its own
        /// reference on the release, runs the behaviour tree or each per-target impact until one
        /// returns false, fires the target triggers, and finally releases the shared refCounter.
        /// </summary>
        protected async ETTask DoImpaces(long releaseID, SubUnit target, RefCounter refCounter, int index)
        {
            // With no battlefield nothing can run, but the shared counter is still released so the
            // count can reach zero.
            if (BattleField == null)
            {
                refCounter?.Release();
                return;
            }
            // Keeps the release record alive across the awaits below. It is matched by the
            // RefRelease after the triggers.
            BattleField.SkillRelease.RefRetain(releaseID);

            #region BT
            if (!string.IsNullOrEmpty(m_BehaviourId))
            {
                var runTree = ETRuntimeTree.CreateSkill(SkillData.Unit, SkillData.Config.BehaviorId, releaseID);
                if (runTree == null)
                {
                    return;
                }

                // The tree completes taskDone through its ReleaseTask entry. The ImpactTarget and
                // Target entries tell it to act on this single unit.
                var taskDone = ETTask.Create(false);
                runTree.Init(SkillData.Config);
                runTree.DData.Set("ReleaseTask", taskDone);
                runTree.DData.SetBoolean("ImpactTarget", true);
                runTree.DData.SetLong("Target", target.Id);
                runTree.StartRoot();

                if (!taskDone.IsCompleted)
                {
                    await taskDone;
                }

                // Unless the tree is flagged AutoDispose, it is disposed through a zero-delay
                // FrameTimer call instead of immediately.
                if (!runTree.IsDisposed && runTree.DData != null && !runTree.DData.QueryBoolean("AutoDispose", false))
                {
                    runTree.BattleField.FrameTimer.Delay(0, runTree.Dispose);
                }
            }
            else
            #endregion
            {
                for (int i = 0; i < m_ImpactLength; ++i)
                {
                    // Array-only impacts were already run on the whole array by the caller, so
                    // only per-target impacts run here, in config order.
                    if (!m_Impacts[i].OnlyArray)
                    {
                        var result = await m_Impacts[i].DoTarget(BattleField, releaseID, target);
                        if (!result)
                        {
                            break;
                        }
                    }
                }
            }

            // Triggers fire only while the release is still usable, and the matching RefRelease is
            // skipped when it is not.
            if (!UnAvailable(releaseID))
            {
                SkillData.SkillComponent?.OnTriggerSkill(
                    RefTriggerType.SkillTarget, releaseID, target);
                SkillData.SkillComponent?.OnTriggerSkill(
                    RefTriggerType.Target, releaseID, target);
                SkillData.SkillComponent?.OnTriggerSkill(
                    RefTriggerType.TargetNoLock, releaseID, target);

                BattleField.SkillRelease?.RefRelease(releaseID);
            }
            // Each finished target releases one count. Because the caller retained targets.Length
            // counts, the zero action runs after the last target and disposes both the array and
            // the counter.
            if (refCounter != null)
            {
                refCounter.Release();
            }
        }

        /// <summary>
        /// 选择目标列表并影响
        /// wait=true前面影响不会影响后面风险处理是直接传NULL表示wait=false
        /// </summary>
        public virtual async ETTask<bool> ImpactTargetsArrayNoWait(long releaseID, LongArray targets, bool noLock)
        {
            // Fires impacts on a target array without waiting for the per-target work. noLock
            // means this call owns targets and must see it disposed; a locked array belongs to the
            // release data and is left alone. A null array returns true at once.
            if (targets == null)
            {
                return true;
            }

            if (m_Impacts == null)
            {
                if (noLock)
                {
                    targets.Dispose();
                }
                return true;
            }

            // For an owned, non-empty array, a pooled RefCounter holds one count per target. For
            // example, three targets give a count of 3, and the array is disposed when the third
            // DoImpaces call releases.
            var isExistTarget = targets.Length > 0;
            RefCounter refCounter = null;
            if (noLock && isExistTarget)
            {
                refCounter = Pool<RefCounter>.Take(true);
                refCounter.Retain(targets.Length);
                refCounter.SetZeroAction(() => { targets.Dispose(); refCounter.Dispose(); });
            }

            // Array-wide impacts run first and are awaited, stopping at the first false result;
            // per-target impacts follow.
            for (int i = 0; i < m_ImpactLength; ++i)
            {
                if (m_Impacts[i].OnlyArray)
                {
                    var result = await m_Impacts[i].DoArray(BattleField, releaseID, targets);
                    if (!result)
                    {
                        break;
                    }
                }
            }

            // Each target gets its own detached DoImpaces coroutine, so this method returns before
            // those coroutines finish.
            for (int i = 0; i < targets.Length; i++)
            {
                DoImpaces(releaseID, BattleField?.GetUnit(targets[i]), refCounter, i).Coroutine();
            }
            // An owned empty array has no counter to dispose it, so it is disposed here.
            if (noLock && !isExistTarget)
            {
                targets.Dispose();
            }
            return true;
        }

        /// <summary>
        /// 选择目标列表并影响
        /// 决定前面影响是分开还是一起影响目标的实现
        /// 有效则返回TRUE, 无效为FALSE
        /// </summary>
        public virtual async ETTask<bool> ImpactTargetsArray(long releaseID, LongArray targets = null)
        {
            #region BT
            // Runs either the behaviour tree or the whole impact chain on the array and awaits it,
            // then fires the target triggers for each unit. It returns false only when the release
            // has ended. The tree gets targets.Copy(), while the caller keeps its own array and
            // later disposes it.
            if (!string.IsNullOrEmpty(m_BehaviourId))
            {
                var runTree = ETRuntimeTree.CreateSkill(SkillData.Unit, SkillData.Config.BehaviorId, releaseID);
                if (runTree == null)
                {
                    return true;
                }

                var taskDone = ETTask.Create(false);
                runTree.Init(SkillData.Config);
                runTree.DData.Set("ReleaseTask", taskDone);
                if (targets != null) runTree.DData.Set("Targets", targets.Copy());
                runTree.StartRoot();

                if (!taskDone.IsCompleted)
                {
                    await taskDone;
                }
                if (!runTree.IsDisposed && runTree.DData != null && !runTree.DData.QueryBoolean("AutoDispose", false))
                {
                    runTree.BattleField.FrameTimer.Delay(0, runTree.Dispose);
                }

                // A tree can replace the targets. When it sets IsUpdateTargets, the triggers below
                // use SkillTargets from the release data instead.
                if (!UnAvailable(releaseID))
                {
                    var releaseData = BattleField.SkillRelease.Get(releaseID);
                    if (releaseData.QueryBoolean("IsUpdateTargets", false))
                    {
                        targets = releaseData.Query<LongArray>("SkillTargets");
                    }
                }
            }
            else
            #endregion
            {
                if (m_Impacts == null)
                {
                    return true;
                }
                // Impacts run in config order on the same array. An impact marked ResetTargets
                // makes later impacts and the triggers use the release data's SkillTargets, and
                // this swap happens even when that impact returned false.
                for (int i = 0; i < m_ImpactLength; ++i)
                {
                    var result = await m_Impacts[i].DoArray(BattleField, releaseID, targets);
                    var isContinue = result;
                    if (!UnAvailable(releaseID) && m_Impacts[i].ResetTargets)
                    {
                        var releaseData = BattleField.SkillRelease.Get(releaseID);
                        targets = releaseData.Query<LongArray>("SkillTargets");
                    }

                    if (!isContinue)
                    {
                        break;
                    }
                }
            }

            if (UnAvailable(releaseID))
            {
                return false;
            }
            if (targets != null && SkillData.SkillComponent != null)
            {
                var comp = SkillData.SkillComponent;
                // Whether each trigger type exists is looked up once, not once per target.
                var skillTarget = comp.ExistTriggerSkill(RefTriggerType.SkillTarget, releaseID);
                var target = comp.ExistTriggerSkill(RefTriggerType.Target, releaseID);
                var targetNoLock = comp.ExistTriggerSkill(RefTriggerType.TargetNoLock, releaseID);
                for (int i = 0; i < targets.Length; ++i)
                {
                    if (skillTarget)
                    {
                        comp.OnTriggerSkill(RefTriggerType.SkillTarget, releaseID,
                            BattleField.GetUnit(targets[i], true));
                    }
                    // Without a Target trigger, a SkilledTarget message is published for each unit
                    // instead.
                    if (target)
                    {
                        comp.OnTriggerSkill(RefTriggerType.Target, releaseID,
                            BattleField.GetUnit(targets[i], true));
                    }
                    else
                    {
                        BattleField.MsgManager.Publish("SkilledTarget", releaseID,
                            BattleField.GetUnit(targets[i], true));
                    }
                    if (targetNoLock)
                    {
                        comp.OnTriggerSkill(RefTriggerType.TargetNoLock, releaseID,
                            BattleField.GetUnit(targets[i], true));
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// 对目标进行影响
        /// 一个决定前面影响是分开还是一起影响目标的实现，一个真正的影响数值方式的实现
        /// return表示是否可继续
        /// </summary>
        public async ETTask<bool> ImpactTarget(long releaseID, SubUnit target, bool noWait = false)
        {
            // Impacts one unit and returns false as soon as any impact does. With noWait the
            // caller does not await it, so it takes its own reference on the release and releases
            // it at the end. With neither impacts nor a tree it returns true at once.
            if (m_Impacts == null && string.IsNullOrEmpty(m_BehaviourId))
            {
                return true;
            }

            if (noWait)
            {
                BattleField.SkillRelease.RefRetain(releaseID);
            }

            #region BT
            if (!string.IsNullOrEmpty(m_BehaviourId))
            {
                var runTree = ETRuntimeTree.CreateSkill(SkillData.Unit, SkillData.Config.BehaviorId, releaseID);
                if (runTree == null)
                {
                    return true;
                }

                var taskDone = ETTask.Create(false);
                runTree.Init(SkillData.Config);
                runTree.DData.Set("ReleaseTask", taskDone);
                runTree.DData.SetBoolean("ImpactTarget", true);
                runTree.DData.SetLong("Target", target.Id);
                runTree.StartRoot();

                if (!taskDone.IsCompleted)
                {
                    await taskDone;
                }

                if (!runTree.IsDisposed && runTree.DData != null && !runTree.DData.QueryBoolean("AutoDispose", false))
                {
                    runTree.BattleField.FrameTimer.Delay(0, runTree.Dispose);
                }
            }
            else
            #endregion
            {
                for (int i = 0; i < m_ImpactLength; ++i)
                {
                    // OnlyArray impacts still run on this single-target path, but they receive a
                    // null array.
                    if (m_Impacts[i].OnlyArray)
                    {
                        var result = await m_Impacts[i].DoArray(BattleField, releaseID, null);
                        if (!result)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        var result = await m_Impacts[i].DoTarget(BattleField, releaseID, target);
                        if (!result)
                        {
                            return false;
                        }
                    }

                    // When no target was passed in, SkillTarget is reread from the release data
                    // after each impact, so a target stored there by an earlier impact is used by
                    // later impacts and the triggers.
                    if (target == null && !UnAvailable(releaseID))
                    {
                        var releaseData = BattleField.SkillRelease.Get(releaseID);
                        target = BattleField.GetUnit(releaseData.QueryLong("SkillTarget"), true);
                    }
                }
            }
            // The three target triggers fire only when a target is known by this point.
            if (target != null)
            {
                SkillData.SkillComponent?.OnTriggerSkill(
                    RefTriggerType.SkillTarget, releaseID, target);
                SkillData.SkillComponent?.OnTriggerSkill(
                    RefTriggerType.Target, releaseID, target);
                SkillData.SkillComponent?.OnTriggerSkill(
                    RefTriggerType.TargetNoLock, releaseID, target);
            }

            if (noWait && !UnAvailable(releaseID))
            {
                BattleField.SkillRelease.RefRelease(releaseID);
            }

            return true;
        }

        /// <summary>
        /// 锁定目标
        /// </summary>
        public void LockTarget(SubUnit target)
        {
            // Held until the next ReleaseSkillEx, which passes it to the first hit's release data
            // and clears it.
            m_Target = target;
        }

        /// <summary>
        /// 锁定目标们
        /// </summary>
        public void LockTargets(LongArray targets)
        {
            // Replacing a lock disposes the previous array. The component then owns the new one
            // until a cast hands it to the release data.
            if (m_Targets != null)
            {
                m_Targets.Dispose();
                m_Targets = null;
            }
            m_Targets = targets;
        }

        /// <summary>
        /// 锁定释放位置
        /// </summary>
        public void LockSkillPos(Fix3 pos)
        {
            // Overrides the position of the next ReleaseSkill call only.
            m_SkillPos = pos;
        }

        /// <summary>
        /// 释放技能
        /// </summary>
        public void ReleaseSkill(Fix3 releasePos, bool inSelf, bool isNormal, long mainID)
        {
            // A locked position wins over the passed one and is reset here, so it applies to one
            // cast only.
            if (m_SkillPos != GlobalConstant.DefaultFix3)
            {
                releasePos = m_SkillPos; m_SkillPos = GlobalConstant.DefaultFix3;
            }
            if (GlobalConstant.PrintBattleLog)
            {
                // Casts are logged only when the base cooldown is zero or less, or above 3. For
                // example, a cooldown of 2 is not logged, while 0 or 5 are. BeforeAtkReady and
                // NoLog skills are never logged.
                var cd = SkillData.BaseSkillCD;
                if (cd <= Fix64.zero || cd > 3)
                {
                    if (SkillData.Config.RefTriggerType != RefTriggerType.BeforeAtkReady
                        && !SkillData.Other.QueryBoolean("NoLog", false))
                    {
                        BattleField.BattleInfo.AddLog(
                            $"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(SkillData.Unit.UnitId)}]释放技能[{this.SkillData.SkillID}]:  {releasePos} {inSelf} {isNormal} {mainID}",
                            SkillData.Unit.IsEnemy);
                    }
                }
            }
            OnReleaseSkill(releasePos, inSelf, isNormal, mainID);
        }

        /// <summary>
        /// 释放技能
        /// </summary>
        /// <param name="inSelf"></param>
        /// <param name="releasePos"></param>
        /// <param name="isNormal"></param>
        public virtual void OnReleaseSkill(Fix3 releasePos, bool inSelf, bool isNormal, long mainID)
        {
            ReleaseSkillEx(releasePos, inSelf, isNormal, mainID);
        }

        /// <summary>
        /// Splits one cast into waves and, within each wave, combo hits, each with its own release
        /// data and DeploySkill call. With mainID 0 it starts a new main release, and the first hit
        /// uses that id as its own releaseID. With a given mainID, every hit gets a fresh id and
        /// attaches to that main release.
        /// </summary>
        public void ReleaseSkillEx(Fix3 releasePos, bool inSelf = false, bool isNormal = true, long mainID = 0)
        {
            var curWave = 1;
            var existMain = mainID > 0;
            // The locks are moved into locals and cleared at once, so a later LockTarget during
            // timed waves only affects the next cast.
            var target = m_Target;
            var targets = m_Targets;

            m_Target = null;
            m_Targets = null;

            SkillData.IsRelease = true;

            var setInSkill = false;

            // Active skills, skills with an attack animation and IsExclusive skills put the unit
            // into the in-skill state. The first hit also sets InSkill on the main release data.
            if (SkillData.Config.SkillReleaseType == SkillReleaseType.Active
                || SkillData.Config.AttackAnim > 0
                || SkillData.Config.Other.QueryBoolean("IsExclusive", false))
            {
                SkillData.SkillComponent?.SetInSkill(true);
                setInSkill = true;
            }

            // 添加主动技能ID
            if (mainID == 0)
            {
                // A fresh cast gets a new main id from the battle's generator and runs
                // OnReleaseAction once, before any wave or hit.
                mainID = BattleField.IDGenerater.Get();
                SkillData.OnReleaseAction?.Invoke();

                #region Trigger

                // Main skills publish a race-specific message for their unit, followed by
                // BattleCheckStartMainSkill. Races not listed publish only the latter.
                if (SkillData.IsMainSkill)
                {
                    switch (SkillData.Unit.RefData.UnitRace)
                    {
                        case UnitRace.Demigod:
                            BattleField.MsgManager.Publish("ReleaseDemigodSkill", SkillData.UnitIID);
                            break;

                        case UnitRace.Human:
                            BattleField.MsgManager.Publish("ReleaseHumanSkill", SkillData.UnitIID);
                            break;

                        case UnitRace.Demon:
                            BattleField.MsgManager.Publish("ReleaseDemonSkill", SkillData.UnitIID);
                            break;

                        case UnitRace.Elf:
                            BattleField.MsgManager.Publish("ReleaseElfSkill", SkillData.UnitIID);
                            break;

                        case UnitRace.Darkin:
                            BattleField.MsgManager.Publish("ReleaseDarkinSkill", SkillData.UnitIID);
                            break;

                        case UnitRace.Machinery:
                            BattleField.MsgManager.Publish("ReleaseMachinerySkill", SkillData.UnitIID);
                            break;

                        case UnitRace.OtherWorld:
                            BattleField.MsgManager.Publish("ReleaseOtherWorldSkill", SkillData.UnitIID);
                            break;

                        case UnitRace.SpiritRealm:
                            BattleField.MsgManager.Publish("ReleaseSpiritRealmSkill", SkillData.UnitIID);
                            break;
                    }
                    BattleField?.MsgManager.Publish("BattleCheckStartMainSkill", SkillData);
                }
                else if (SkillData.Config.SkillReleaseType == SkillReleaseType.ShapeSkill)
                {
                    BattleField?.MsgManager.Publish("BattleCheckStartShapeSkill", SkillData);
                }
                #endregion
            }
            SkillData.IsNormal = isNormal;
            SkillData.RefreshSkillAnim();
            // The wave count is read once, and each hit compares its own wave against it to find
            // the cast's last hit.
            var wave = this.SkillData.Wave;

            // Runs one wave: it draws the combo count, takes this wave's number from curWave and
            // fires the hits. It may run directly, in a loop or from a timer, and it quits if the
            // component or unit is gone by then.
            void ReleaseSkillByCombo()
            {
                if (IsDisposed || !SkillData.UnitAvailable)
                {
                    return;
                }
                var skillCount = 1;
                // A ComboProb of 0 means one hit, and 100 or more means exactly ComboMax hits (at
                // least 1). Otherwise each extra hit up to ComboMax needs the unit's random draw
                // to stay below ComboProb, and the first failed draw stops adding hits.
                if (SkillData.Config.ComboProb > 0)
                {
                    if (SkillData.Config.ComboProb >= 100)
                    {
                        skillCount = Mathf.Max(1, SkillData.Config.ComboMax);
                    }
                    else
                    {
                        skillCount = 1;
                        while (skillCount < SkillData.Config.ComboMax)
                        {
                            if (SkillData.Unit.Random.Next(Fix64.hundred, 10000) >= SkillData.Config.ComboProb)
                            {
                                break;
                            }
                            skillCount++;
                        }
                    }
                }

                // These values are captured per wave. tempWave is this wave's 1-based number and
                // index counts its hits, so timer callbacks from different waves keep separate
                // counts.
                var tempWave = curWave;
                curWave++;
                var index = 1;

                // Fires one hit: it builds the release data, stamps wave and hit numbers, scales
                // damage and deploys.
                void DoTheSkillAction()
                {
                    if (IsDisposed || !SkillData.UnitAvailable)
                    {
                        return;
                    }
                    long releaseID = 0;
                    // Only the very first hit of a fresh cast reuses mainID as its releaseID.
                    // Later hits, or all hits when mainID was passed in, get new ids and do
                    // nothing once the main release has ended.
                    if (!existMain)
                    {
                        existMain = true;
                        releaseID = mainID;
                        if (SkillRelease.SkillDebug && SkillData.Config.MainID == SkillRelease.SkillDebugID)
                        {
                            Log.Info($"技能[{SkillData.SkillID}]开始引用： {mainID}");
                        }
                    }
                    else
                    {
                        if (BattleField.UnAvailableSkill(mainID))
                        {
                            return;
                        }
                        releaseID = BattleField.IDGenerater.Get();
                    }

                    var releaseData = CreateReleaseData(releaseID, mainID, target, targets);
                    BattleField.BattleInfo.Analytics?.RememberRelease(releaseID);
                    if (tempWave == 1 && index == 1)
                    {
                        BattleField.BattleInfo.Analytics?.RecordCast(SkillData, mainID);
                    }
                    // Each wave is shifted by WaveOffset. For example, wave 3 lands at releasePos
                    // + 2 × WaveOffset.
                    releaseData.Set("Position", releasePos + SkillData.WaveOffset * (tempWave - 1));
                    releaseData.SetBoolean("InSelf", inSelf);
                    releaseData.SetInt("Wave", tempWave);
                    releaseData.SetInt("MaxWave", wave);
                    releaseData.SetInt("AtkIndex", index);
                    releaseData.SetInt("MaxAtkIndex", skillCount);
                    // The main release is retained by the first hit of wave 1 and released by the
                    // last hit of the last wave, which keeps it alive across timer gaps.
                    // Sub-releases add their own references in CreateReleaseData.
                    if (tempWave == 1 && index == 1)
                    {
                        BattleField.SkillRelease.RefRetain(mainID);
                    }
                    if (tempWave == wave && index == skillCount)
                    {
                        BattleField.SkillRelease.RefRelease(mainID);
                    }
                    if (setInSkill && !UnAvailable(mainID))
                    {
                        BattleField.SkillRelease.Get(mainID)?.SetBoolean("InSkill", true);
                        setInSkill = false;
                    }
                    var skillDamage = releaseData.QueryFix64("SkillDamage");
                    // Combo hits decay geometrically. With ComboDamage 80, the third hit (index 3)
                    // multiplies SkillDamage by 0.8² = 0.64, and a ComboDamage of 0 leaves it
                    // unchanged.
                    skillDamage *= SkillData.Config.ComboDamage > 0 ? Fix64.Pow(SkillData.Config.ComboDamage / 100f, index - 1) : Fix64.one;
                    releaseData.SetFix64("SkillDamage", skillDamage);
                    DeploySkill(releaseID, false);
                    // ExtDamagePercent is reset to zero after each hit's DeploySkill call.
                    SkillData.ExtDamagePercent = Fix64.zero;

                    index++;
                }

                // Several combo hits are spaced 0.25 s apart by FrameTimer.Repeat, skillCount
                // times in all; a single hit fires immediately.
                if (skillCount > 1)
                {
                    var time = 0.25f;
                    BattleField.FrameTimer.Repeat(0, FixHelper.MicroSec(time), skillCount, DoTheSkillAction);
                }
                else
                {
                    DoTheSkillAction();
                }
            }

            // One wave runs at once. Several waves repeat every SkillWaveTime on the frame timer,
            // or all run back to back when SkillWaveTime is not positive.
            if (wave <= 1)
            {
                ReleaseSkillByCombo();
            }
            else
            {
                var waveTime = SkillData.Config.SkillWaveTime;
                if (waveTime > 0)
                {
                    BattleField.FrameTimer.Repeat(0, FixHelper.MicroSec(waveTime), wave, ReleaseSkillByCombo);
                }
                else
                {
                    for (int i = 0; i < wave; ++i)
                    {
                        ReleaseSkillByCombo();
                    }
                }
            }
        }

        /// <summary>
        /// 创建释放数据
        /// </summary>
        public DData CreateReleaseData(long releaseID, long mainID = 0, SubUnit target = null, LongArray targets = null)
        {
            // Creates the release record for releaseID, using a new id when it is 0, and fills it
            // from the skill. A mainID of 0 makes the record its own main. A different, live
            // mainID links it as a sub-release that holds a reference on the main until this
            // record's release action runs. Exceptions are caught and logged, so the caller may
            // get null or a partly filled record.
            DData releaseData = null;
            try
            {
                if (releaseID == 0)
                {
                    releaseID = BattleField.IDGenerater.Get();
                }

                releaseData = BattleField.SkillRelease.Create(releaseID);
                // mainData stays this record unless a live main release exists; a sub-release of a
                // tree skill copies its SkillDamage from it.
                var mainData = releaseData;
                releaseData.Set("SkillData", SkillData);
                releaseData.Set("Config", SkillData.Config);
                releaseData.SetInt("BattleType", (int)SkillData.BattleType);
                if (mainID == 0)
                {
                    mainID = releaseID;
                    if (SkillRelease.SkillDebug && SkillData.Config.MainID == SkillRelease.SkillDebugID)
                    {
                        Log.Info($"技能[{SkillData.SkillID}]开始引用： {mainID}");
                    }
                }

                else if (mainID != releaseID)
                {
                    if (!UnAvailable(mainID))
                    {
                        mainData = BattleField.SkillRelease.Get(mainID);
                        var mainSkillData = mainData.Query<SkillData>("SkillData");
                        // This skill is marked as referenced by a main skill when its main release
                        // belongs to one.
                        if (mainSkillData != null && mainSkillData.IsMainSkill)
                        {
                            this.SkillData.IsMainRefSkill = true;
                        }
                        BattleField.SkillRelease.RefRetain(mainID);
                        BattleField.SkillRelease.AddReleaseAction(releaseID, () =>
                        {
                            BattleField?.SkillRelease?.RefRelease(mainID);
                        });
                    }

                    else
                    {
                        // After logging, a dead main id makes this record its own main, so the hit
                        // continues standalone.
                        mainID = releaseID;
                        Log.Error($"[{m_BehaviourId ?? "x"}]{SkillData.SkillID} 释放技能的主Id不可用, 战斗|{BattleField?.BattleType ?? default(BattleType)} 战斗状态|{BattleField?.State ?? BattleState.None}, {IsDisposed}, {SkillData.IsDisposed}");
                    }
                }
                // The start-of-main-skill triggers and the AtkAndSkill buffs fire only for a
                // record that is its own main, not for sub-releases.
                if (mainID == releaseID && SkillData.IsMainSkill)
                {
                    SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.StartMainSkill, SkillData.Unit);
                    SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.AtkAndSkill, SkillData.Unit);
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, SkillData.Unit.Id, 0, MethodTriggerType.AtkAndSkill);
                }
                // Sets wave 1/1 and hit 1/1 as defaults; ReleaseSkillEx overwrites these for each
                // hit.
                releaseData.SetLong("MainIID", mainID);
                releaseData.Set("SkillDataID", SkillData.InstanceId);
                releaseData.Set("Position", SkillData.Unit.Position);
                releaseData.SetInt("Wave", 1);
                releaseData.SetInt("MaxWave", Mathf.Max(1, SkillData.Config.SkillWave));
                releaseData.SetInt("AtkIndex", 1);
                releaseData.SetInt("MaxAtkIndex", 1);
                releaseData.SetInt("SkillReleaseCount", SkillData.NormalCount);
                if (!string.IsNullOrEmpty(m_BehaviourId))
                {
                    releaseData.SetFix64("ReleaseDamage", SkillData.GetDamage(SkillData.Config.DamagePercent));
                    if (mainID != releaseID)
                    {
                        releaseData.SetFix64("SkillDamage", mainData.QueryFix64("SkillDamage"));
                    }
                    else
                    {
                        // For example, a GetDamagePercent of 0.2 and a GetDamageDec of 0.5 give 1
                        // + 0.2 − 0.5 = 0.7. A negative sum is replaced by Fix64.DECIMAL_DOT_1,
                        // while exactly zero is kept.
                        var percent = Fix64.one + SingleComponent<SkillHelper>.Instance.GetDamagePercent(SkillData.Config, SkillData.Unit.UnitData) -
                            SingleComponent<SkillHelper>.Instance.GetDamageDec(SkillData.Config, SkillData.Unit.UnitData);
                        if (percent < Fix64.zero)
                        {
                            percent = Fix64.DECIMAL_DOT_1;
                        }
                        releaseData.SetFix64("SkillDamage", percent);
                    }
                }
                else
                {
                    releaseData.SetFix64("ReleaseDamage", SkillData.DamagePercent);
                    releaseData.SetFix64("SkillDamage", Fix64.one);
                }

                if (target != null)
                {
                    releaseData.SetLong("SkillTarget", target.Id);
                }
                if (targets != null)
                {
                    // The main record takes the array itself, while sub-records store
                    // targets.Copy(), so one array is not held by several records.
                    if (mainID == releaseID)
                    {
                        releaseData.Set("SkillTargets", targets);
                    }
                    else
                    {
                        releaseData.Set("SkillTargets", targets.Copy());
                    }
                }
                SkillData.RetainCounter();
            }
            catch (Exception e)
            {
                if (SkillData == null || SkillData.IsDisposed)
                {
                    Log.Error($"[{m_BehaviourId ?? "x"}]技能为空：{e}");
                }
                else if (BattleField == null)
                {
                    Log.Error(
                        $"[{m_BehaviourId ?? "x"}]{SkillData.SkillID} 释放技能的主Id不可用, 战斗为空|{SkillData.BattleField?.BattleType ?? default(BattleType)} 战斗状态|{SkillData.BattleField?.State ?? BattleState.None}, {IsDisposed} {e}");
                }
                else
                {
                    Log.Error(
                        $"[{m_BehaviourId ?? "x"}]{SkillData.SkillID} 释放技能的主Id不可用, 战斗|{BattleField.BattleType} 战斗状态|{BattleField.State}, {IsDisposed} {e}");
                }
            }
            return releaseData;
        }

        /// <summary>
        /// Runs at the start of each deploy against the record returned by
        /// SkillData.GetReleaseData(false). The Init trigger and the optional DisableTime timer
        /// fire only the first time, guarded by IsInit. Every deploy runs and removes any pending
        /// OnNewReleseAction and stores InReleaseId.
        /// </summary>
        public void SkillInit(long releaseID)
        {
            var mainSkillData = SkillData.GetReleaseData(false);
            var init = mainSkillData.QueryBoolean("IsInit", false);
            if (!init)
            {
                SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Init, SkillData.ReleaseID);
                mainSkillData.SetBoolean("IsInit", true);

                // A positive DisableTime sets Disable on that record once DisableTime, converted
                // by FixHelper.MicroSec, has passed from the frame timer's current time.
                var disableTime = SkillData.Other.QueryFix64("DisableTime");
                if (disableTime > Fix64.zero)
                {
                    BattleField.FrameTimer.Delay(
                        BattleField.FrameTimer.FixedMSTime + FixHelper.MicroSec(disableTime),
                        () => mainSkillData.SetBoolean("Disable", true));
                }
            }

            // The action is read, invoked and then removed, so each stored action runs at most
            // once.
            var newReleaseAction = mainSkillData.Query<System.Action>("OnNewReleseAction");
            newReleaseAction?.Invoke();
            mainSkillData.Remove("OnNewReleseAction");

            mainSkillData.SetLong("InReleaseId", releaseID);
        }

        /// <summary>
        /// 布置技能
        /// </summary>
        public virtual void DeploySkill(long releaseID, bool isCustom = true)
        {
            // Starts one release's pipeline without waiting for it. A skill with neither impacts
            // nor a behaviour id cannot deploy and is logged as misconfigured, unless the
            // component is already disposed. ReleaseSkillEx passes isCustom false, so only callers
            // using the default are logged.
            bool existBT = !string.IsNullOrEmpty(m_BehaviourId);
            if (m_Impacts == null && !existBT)
            {
                if (!IsDisposed)
                {
                    Log.Error($"[{SkillData.SkillID}] 技能释放方式错误，请重新配置SkillConfig！");
                }
                return;
            }

            if (isCustom && GlobalConstant.PrintBattleLog)
            {
                if (!SkillData.Other.QueryBoolean("NoLog", false))
                {
                    BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(SkillData.Unit.UnitId)}]自定义释放技能[{this.SkillData.SkillID}]", SkillData.Unit.IsEnemy);
                }
            }

            DoDeploy(releaseID).Coroutine();
        }

        protected async ETVoid DoDeploy(long releaseID)
        {
            // SkillInit runs first, then the three phases run strictly in order, each awaited. A
            // false result skips the later phases.
            SkillInit(releaseID);

            var startResult = await OnStart(releaseID);
            if (!startResult)
            {
                return;
            }
            var result = await OnInvoke(releaseID);
            if (!result)
            {
                return;
            }
            var afterResult = await OnAfter(releaseID);
        }

        protected virtual async ETTask<bool> OnStart(long releaseID)
        {
            if (UnAvailable(releaseID))
            {
                return false;
            }
            // CustomComb hides the unit's bar and changes its selectability and AI for the
            // release; OnAfter reverses these changes.
            if (SkillData.Other.QueryBoolean("CustomComb", false))
            {
                SkillData.Unit.BarComponent?.ShowBar(false);
                SkillData.Unit.AddCanSelect();
                SkillData.Unit.RefreshCustomeAI(true);
            }

            // IsForeverCD records the cast's frame time in the unit's battle data under
            // SkillReleaseTime_ plus the skill id.
            if (SkillData.Other.QueryBoolean("IsForeverCD", false))
            {
                if (SkillData.Unit?.BattleData != null)
                {
                    var key = $"SkillReleaseTime_{SkillData.SkillID}";
                    SkillData.Unit.BattleData.SetOther(key, BattleField.FrameTimer.FixedTime);
                }
            }

            // PreSkill is awaited, so availability is checked again before the start triggers
            // fire.
            await SingleComponent<SkillHelper>.Instance.PreSkill(BattleField, releaseID);
            if (UnAvailable(releaseID))
            {
                return false;
            }

            #region Trigger
            // SkillRelease buffs fire only for main skills, while the Start trigger fires for
            // every release.
            if (SkillData.IsMainSkill)
            {
                SkillData.Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.SkillRelease);
            }
            SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.Start, releaseID);

            #endregion
            return true;
        }

        protected virtual async ETTask<bool> OnInvoke(long releaseID)
        {
            if (UnAvailable(releaseID))
            {
                return false;
            }

            DData releaseData = BattleField.SkillRelease.Get(releaseID);
            // The locked target and targets come from the record filled by CreateReleaseData.
            var lockTarget = BattleField.GetUnit(releaseData.QueryLong("SkillTarget"), true);
            var lockTargets = releaseData.Query<LongArray>("SkillTargets");
            SingleComponent<SkillHelper>.Instance.PlayReleaseView(SkillData);

            Fix64 checkTime = Fix64.zero;
            int count = 1;
            // With LastTime 3 and CheckTime 0.5 the invoke count is Floor(6) = 6, spaced 0.5
            // apart. Otherwise ShootCount and ShootInterval are used. A count below 2, including
            // 0, gives a single immediate invoke.
            if (SkillData.LastTime > 0 && SkillData.Config.CheckTime > 0)
            {
                checkTime = SkillData.Config.CheckTime;
                count = Fix64.Floor(SkillData.LastTime / checkTime).int_value;
            }
            else if (SkillData.Config.ShootCount > 0)
            {
                checkTime = SkillData.Config.ShootInterval;
                count = SkillData.Config.ShootCount;
            }

            if (count > 1)
            {
                for (var i = 0; i < count; i++)
                {
                    // InvokeIndex counts up once per repetition, before that repetition's
                    // DoInvoke.
                    releaseData.AddInt("InvokeIndex");

                    var result = await DoInvoke(releaseID, lockTarget, lockTargets);
                    if (!result)
                    {
                        return false;
                    }

                    if (UnAvailable(releaseID))
                    {
                        return false;
                    }

                    // With LockOnce, only the first repetition uses the locked targets, and later
                    // ones select anew.
                    if (releaseData.QueryBoolean("LockOnce", false))
                    {
                        lockTargets = null;
                    }
                        

                    // A dead locked target ends the repeats early unless SelectDieTarget is set.
                    if (lockTarget != null && lockTarget.IsDie && !SkillData.Other.QueryBoolean("SelectDieTarget", false))
                    {
                        break;
                    }
                        

                    // The wait comes between repetitions, never after the last one.
                    // Shoot_RandomInteval draws the wait from the unit's random source, passing
                    // checkTime.
                    if (checkTime > Fix64.zero && i < count - 1)
                    {
                        if (SkillData.Config.SkillSubType == SkillSubType.Shoot_RandomInteval)
                        {
                            await BattleField.FrameTimer
                                ?.WaitAsync(FixHelper.MicroSec(SkillData.Unit.Random.Next(checkTime, 10000)));
                        }
                        else
                        {
                            await BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(checkTime));
                        }
                    }
                }
            }
            else
            {
                var result = await DoInvoke(releaseID, lockTarget, lockTargets);
                if (!result)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Performs one repetition. A locked single unit goes through ImpactTarget; otherwise the
        /// locked targets, or freshly selected ones, go through the array path. NoWaitImpacts
        /// starts the work without awaiting it.
        /// </summary>
        protected virtual async ETTask<bool> DoInvoke(long releaseID, SubUnit lockTarget, LongArray lockTargets)
        {
            if (UnAvailable(releaseID))
            {
                return false;
            }

            var noWaitImpacts = SkillData.Other.QueryBoolean("NoWaitImpacts", false);
            if (lockTarget != null)
            {
                if (noWaitImpacts)
                {
                    ImpactTarget(releaseID, lockTarget, true).Coroutine();
                }
                else
                {
                    var result = await ImpactTarget(releaseID, lockTarget);
                    if (!result)
                    {
                        return false;
                    }
                }
            }
            else
            {
                var targets = lockTargets ?? GetSelectTargets(releaseID);
                // Having no targets while a selector is configured fails the repetition. With
                // SelectorType None, a null array is passed on to the impacts.
                if (targets == null && SkillData.Config.SelectorType != SelectorType.None)
                {
                    return false;
                }

                if (noWaitImpacts)
                {
                    // Ownership passes with the noLock flag. A freshly selected array is disposed
                    // by ImpactTargetsArrayNoWait or its target tasks, while a locked one stays
                    // with the release record.
                    await ImpactTargetsArrayNoWait(releaseID, targets, targets != null && targets != lockTargets);
                }
                else
                {
                    var result = await ImpactTargetsArray(releaseID, targets);

                    // A freshly selected array is disposed here after the awaited impacts; the
                    // locked array stays owned by the release record.
                    if (targets != null && targets != lockTargets)
                    {
                        targets.Dispose();
                    }
                    if (!result)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        protected virtual async ETTask<bool> OnAfter(long releaseID)
        {
            if (UnAvailable(releaseID))
            {
                return false;
            }

            // 技能释放结束，后续处理
            SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.After, releaseID);

            if (UnAvailable(releaseID))
            {
                return false;
            }
            var releaseData = BattleField.SkillRelease.Get(releaseID);

            #region Check End
            var wave = releaseData.QueryInt("Wave");
            var maxWave = releaseData.QueryInt("MaxWave");
            var atkIndex = releaseData.QueryInt("AtkIndex");
            var maxAtkIndex = releaseData.QueryInt("MaxAtkIndex");
            // NoCheckAtkIndex treats any hit of the last wave as the final one.
            if (releaseData.QueryBoolean("NoCheckAtkIndex", false))
            {
                atkIndex = maxAtkIndex;
            }
            // For example, wave 2 of MaxWave 2 with AtkIndex 3 of MaxAtkIndex 3 is the end, while
            // any earlier hit only drops its reference.
            var isEnded = wave == maxWave && atkIndex == maxAtkIndex;
            if (isEnded)
            {
                // If IsEnd is already set, only the reference is dropped. Otherwise LastAfter
                // fires and SkillData.AfterRelease finishes the release.
                var isDone = releaseData.QueryBoolean("IsEnd");
                if (isDone)
                {
                    BattleField.SkillRelease.RefRelease(releaseID);
                }
                else
                {
                    SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.LastAfter, releaseID);
                    if (UnAvailable(releaseID))
                    {
                        return false;
                    }
                    SkillData.AfterRelease(releaseID);
                }
            }
            else
            {
                BattleField.SkillRelease.RefRelease(releaseID);
            }
            #endregion

            // Undoes the CustomComb changes made in OnStart.
            if (SkillData.Other.QueryBoolean("CustomComb", false))
            {
                SkillData.Unit.BarComponent?.ShowBar(true);
                SkillData.Unit.ReleaseCanSelect();
                SkillData.Unit.RefreshCustomeAI(false);
            }

            await ETTask.CompletedTask;
            return true;
        }

        public static SkillDeployer Create(SkillData skillData)
        {
            // Adds the deployer component to skillData. An empty SkillDeployerType uses this
            // class. Otherwise the type name is built as ETHotfix. + name + Deployer, so Foo gives
            // ETHotfix.FooDeployer, which is resolved with Type.GetType and cached.
            SkillDeployer skillDeployer = null;
            var skillDeployerType = skillData.Config.SkillDeployerType;
            if (string.IsNullOrEmpty(skillDeployerType))
            {
                skillDeployer = skillData.AddComponent<SkillDeployer>();
            }
            else
            {
                // The lock covers both lookup and insert, so threads resolving names at the same
                // time do not race on the shared dictionary.
                lock (s_SkillDeployCache)
                {
                    if (!s_SkillDeployCache.TryGetValue(skillDeployerType, out var type))
                    {
                        var typeName = $"ETHotfix.{skillDeployerType}" + "Deployer";
                        type = System.Type.GetType(typeName);
                        s_SkillDeployCache[skillDeployerType] = type;
                    }
                    skillDeployer = skillData.AddComponent(type) as SkillDeployer;
                }
            }

            return skillDeployer;
        }
    }
}
