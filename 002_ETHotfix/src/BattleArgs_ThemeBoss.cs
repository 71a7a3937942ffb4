/*
 * Prepares ThemeBoss battles with logging off, direct checking and a 90-second cap. The requested
 * id finds the player's ThemeBoss entry, which supplies the theme id, boss reference, step and
 * damage. Day, tDam and tVip come from the request.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    [BattleKind(BattleKind.ThemeBoss)]
    public class BattleArgs_ThemeBoss : BaseBattleArgs
    {
        public override bool NeedLog { get => false; }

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
            return 90;
        }

        protected override DData FillData(DData battleDb)
        {
            // A missing id is looked up as 0.
            ThemeBoss theme = player.Role.GetTheme<ThemeBoss>(args.QueryInt("id", 0));

            var ext = new DData();
            ext.SetInt("tId", theme.ID);
            ext.SetInt("tDay", args.QueryInt("day"));
            ext.SetInt("boss", theme.GetConfig().RefConfig);
            ext.SetInt("step", theme.BossStep);
            ext.SetLong("damage", theme.BossDamage);
            ext.SetFix64("tDam", args.QueryFix64("tDam"));
            ext.SetBoolean("tVip", args.QueryBoolean("tVip"));

            return ext;
        }
    }
}
