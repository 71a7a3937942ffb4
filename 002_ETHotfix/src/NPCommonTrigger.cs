/*
 * Two behaviour tree action nodes that ask SkillHelper whether a skill's trigger conditions hold
 * for the tree's unit. Both bind OnFunc2 as the action delegate and fail at once when the owner is
 * not an ETRuntimeTree or has no SubUnit or skill config. NPCommonTrigger fails when Trigger_Base
 * is false, while NPNeedTrigger keeps returning Progress until Trigger_Need holds.
 */
using ETModel;
using NPBehave;
#pragma warning disable IDE0057
namespace ETHotfix
{
    [System.Serializable]
    public class NPCommonTrigger : ANPActionData
    {
        public string Type;
        public int Value;
        public override System.Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            Func2 = OnFunc2;
            return Func2;
        }
        public Action.Result OnFunc2(bool isStop)
        {
            ETRuntimeTree runtimeTree = this.OwnerRuntimeTree as ETRuntimeTree;
            SubUnit subUnit = runtimeTree?.SubUnit;
            UnitSkillConfig skillConfig = runtimeTree?.SkillConfig;
            if (skillConfig == null || subUnit is null)
            {
                return Action.Result.Failed;
            }
            bool result = SingleComponent<SkillHelper>.Instance.Trigger_Base(runtimeTree);
            if (result)
            {
                // On success both blackboard flags, CanExecute and IsAuto, are set to true before
                // the node reports Success.
                runtimeTree.GetBlackboard().Set("CanExecute", true);
                runtimeTree.GetBlackboard().Set("IsAuto", true);
                return Action.Result.Success;
            }
            else
            {
                return Action.Result.Failed;
            }
        }
    }

    [System.Serializable]
    public class NPNeedTrigger : ANPActionData
    {
        public override System.Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            Func2 = OnFunc2;
            return Func2;
        }
        public Action.Result OnFunc2(bool isStop)
        {
            ETRuntimeTree runtimeTree = this.OwnerRuntimeTree as ETRuntimeTree;
            SubUnit subUnit = runtimeTree?.SubUnit;
            UnitSkillConfig skillConfig = runtimeTree?.SkillConfig;
            if (skillConfig == null || subUnit is null)
            {
                return Action.Result.Failed;
            }            
            bool result = SingleComponent<SkillHelper>.Instance.Trigger_Need(runtimeTree);
            if (result)
            {
                return Action.Result.Success;
            }
            else
            {
                // Progress keeps the action running, so the need check is retried on later ticks
                // instead of the node failing.
                return Action.Result.Progress;
            }
        }
    }
}
