/*
 * Base for behaviour-tree condition nodes that compare a value read from a battle unit with a
 * configured number, using an operator picked in the editor. Subclasses override Execute and pass
 * their value to one of the Check helpers, which apply Operator. The base also sets the targeting
 * and result behaviour that every condition shares.
 */
using NPBehave;
using ETModel;

namespace ETHotfix
{
    [System.Serializable]
    public abstract class NPBaseCondition : NPImpactData
    {
        /// <summary>
        /// Copied into IsSelfTarget by OnInit, so it only takes effect once the node has been
        /// initialised.
        /// </summary>
        [CustomLabel("以释放者为目标")]
        [Conditional("GetShowSelf", BoolTest.ShowIfTrue)]
        public bool IsSelf;

        /// <summary>
        /// Defaults to "Equal". The editor popup lists the operators from
        /// BehaviourHelper.ConditionOpTypes.
        /// </summary>
        [CustomLabel("比较")]
        [Conditional("GetShowOpt", BoolTest.ShowIfTrue)]
        [Popup("GetConditionOpTypes", true)]
        public string Operator = "Equal";

        public PopupValues<string> GetConditionOpTypes
        {
            get { return BehaviourHelper.ConditionOpTypes; }
        }

        protected virtual bool GetShowSelf
        {
            get { return true; }
        }

        protected virtual bool GetShowOpt
        {
            get { return true; }
        }

        /// <summary>
        /// When a subclass overrides this to false, DoArray still evaluates the condition once with
        /// a null target if there are no targets.
        /// </summary>
        protected virtual bool SkipNullTargets
        {
            get { return true; }
        }

        /// <summary>
        /// Every condition result is passed on with isStop forced to false, whatever the caller
        /// asked for.
        /// </summary>
        protected override Action.Result SetResult(Action.Result result, bool isStop = true)
        {
            return base.SetResult(result, false);
        }

        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        /// <summary>
        /// The null-target call is made only when SkipNullTargets is false, the node is an array
        /// node or the tree's "ImpactTarget" flag is unset, and targets is null or empty. In all
        /// other cases the base handles the array.
        /// </summary>
        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (!SkipNullTargets)
            {
                var tree = RuntimeTree;
                if (IsArray || !tree.DData.QueryBoolean("ImpactTarget", false))
                {
                    if (targets == null || targets.Length <= 0)
                    {
                        return await DoTarget(battleField, releaseID, null);
                    }
                }
            }

            return await base.DoArray(battleField, releaseID, targets);
        }

        /// <summary>
        /// These wrappers supply the configured Operator to the base overloads of the same name.
        /// </summary>
        protected virtual bool CheckIntValue(int value, int targetValue)
        {
            return CheckIntValue(Operator, value, targetValue);
        }


        protected virtual bool CheckLongValue(long value, long targetValue)
        {
            return CheckLongValue(Operator, value, targetValue);
        }

        protected virtual bool CheckValue(Fix64 value, Fix64 targetValue)
        {
            return CheckValue(Operator, value, targetValue);
        }


        protected virtual bool CheckBoolValue(bool value, bool targetValue)
        {
            return CheckBoolValue(Operator, value, targetValue);
        }
    }
}
