/*
 * Prepares CampWar battles, which are verified in Battle mode with a 180-second limit; the enemy
 * team is copied from the request into the battle record.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    [BattleKind(BattleKind.CampWar)]
    public class BattleArgs_CampWar : BaseBattleArgs
    {
        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Battle;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            battleDb.SetData("eteam", args.QueryData("eteam"));
            var cwBuff = args.QueryIntArray("cwBuff");
            // With no buff array, or an empty one, FillData returns null and no extra data is
            // produced.
            if (cwBuff == null || cwBuff.Length == 0)
            {
                return null;
            }

            return new DData("cwBuff", cwBuff);
        }
    }
}
