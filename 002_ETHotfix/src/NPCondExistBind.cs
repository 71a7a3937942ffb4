/*
 * Condition that checks whether the target has a bound unit that still exists on the battlefield
 * and, unless IsDead is set, is still alive.
 */
using NPBehave;
using ETModel;

namespace ETHotfix
{
    [NodeMenuLabel("存在绑定单位")]
    [System.Serializable]
    public class NPCondExistBind : NPBaseCondition
    {
        [CustomLabel("指定技能ID")]
        public int SkillId;

        [CustomLabel("是否包括死亡")]
        public bool IsDead;

        /// <summary>
        /// Does the same as the base OnInit, copying IsSelf into IsSelfTarget.
        /// </summary>
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            bool result = false;
            if (target?.BattleData != null)
            {
                long bindID = 0;
                // A positive SkillId reads the binding stored for that skill, for example key
                // "SkillBindId12". Otherwise the unit's general "BindId" is read.
                if (SkillId > 0)
                {
                    bindID = target.BattleData.QueryLong("SkillBindId" + SkillId.ToString());
                }
                else
                {
                    bindID = target.BattleData.QueryLong("BindId");
                }

                // An id of 0 or less means no binding, so the result stays false.
                if (bindID > 0)
                {
                    SubUnit bindSub = battleField.GetUnit(bindID);
                    if (bindSub != null)
                    {
                        // With IsDead set, a bound unit counts as soon as GetUnit returns it, even
                        // if it has died.
                        if (IsDead)
                        {
                            result = true;
                        }
                        else if (!bindSub.IsDie)
                        {
                            result = true;
                        }
                    }
                }
            }

            // Comparing with true lets the Operator decide: "Equal" passes when a binding exists,
            // and an inequality operator passes when there is none.
            return CheckBoolValue(result, true);
        }
    }
}
