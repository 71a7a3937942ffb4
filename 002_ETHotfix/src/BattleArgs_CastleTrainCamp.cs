/*
 * Prepares CastleTrainCamp battles with direct checking and a 180-second limit; the enemy team
 * comes from the player's stored enemy for the current battleType.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    [BattleKind(BattleKind.CastleTrainCamp)]
    public class BattleArgs_CastleTrainCamp : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            battleDb.SetData("eteam", player.GetBattleEnemy(battleType));
            DData ext = new DData();
            // The defence buff level defaults to 0 when the request omits it.
            ext.SetInt("defBuffLevel", args.QueryInt("defBuffLevel", 0));
            return ext;
        }
    }
}
