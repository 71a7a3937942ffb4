/*
 * Condition that compares the target's column with Value. A null or dead target fails.
 */
using NPBehave;
using ETModel;

namespace ETHotfix
{
    [NodeMenuLabel("单位列数")]
    [System.Serializable]
    public class NPCondColumn : NPBaseCondition
    {
        [CustomLabel("比较值")]
        public int Value;

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
                return false;

            // Units that are not guards always report column 0.
            int col = target.IsGuard ? target.UnitData.Column : 0;

            return CheckIntValue(col, Value);
        }
    }
}
