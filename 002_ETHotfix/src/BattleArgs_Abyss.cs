/*
 * Sets up Abyss battles. The enemy team for the requested Abyss slot comes from the player's
 * AbyssInfo and is written into the battle record. The Abyss level, slot, attribute list and spell
 * go into a separate extra-data object.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    [BattleKind(BattleKind.Abyss)]
    public class BattleArgs_Abyss : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            // A reported loss skips result checking; only a reported win is checked directly.
            var isWin = args.QueryBoolean("isWin");
            if (!isWin)
            {
                return BattleCheckKind.None;
            }

            return BattleCheckKind.Direct;

        }


        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            int no = args.QueryInt("no");

            AbyssInfo abyssInfo = player.AbyssInfo;
            battleDb.SetData("eteam", abyssInfo.GetTeamDb(no));

            var ext = new DData();
            ext.SetInt("lv", abyssInfo.Level);
            ext.SetInt("no", no);
            ext.Set("attrs", abyssInfo.AttrList);
            ext.SetInt("spell", abyssInfo.Spell);

            return ext;
        }
    }
}
