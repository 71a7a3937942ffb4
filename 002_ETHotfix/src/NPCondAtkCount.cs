/*
 * Condition that passes when the target's attack count (AtkNums) compares true against Value under
 * the chosen operator. A null target always fails.
 */
using NPBehave;
using ETModel;

namespace ETHotfix
{
    [NodeMenuLabel("攻击次数")]
    [System.Serializable]
    public class NPCondAtkCount : NPBaseCondition
    {
        [CustomLabel("次数")]
        public int Value;

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null) return false;

            return CheckIntValue(target.UnitData.BattleData.AtkNums, Value);
        }
    }
}
