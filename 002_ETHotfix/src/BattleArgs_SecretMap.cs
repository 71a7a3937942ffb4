/*
 * Secret map battles report NeedLog false and are limited to 180 seconds; only winning battles on
 * suitable levels are checked directly. FillData records a fixed chapter of 1 with the client's
 * level, the player's secret-map chapter, the trigger position, the layer and the config id. It
 * also adds the player's attribute values when the attribute dictionary is not null.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_SecretMap : BaseBattleArgs
    {
        public override bool NeedLog => false;
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");
            if (!isWin) return BattleCheckKind.None;
            int configId = args.QueryInt("configId");
            var config = SecretMapConfigCategory.Instance.Get(configId);
            // A missing config or a positive LvType means no check; only an LvType of 0 or below
            // goes on to the level lookup.
            if (null == config || config.LvType > 0)
                return BattleCheckKind.None;
            var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(55000, config.LvID);
            // Only the first entry of the level's Detail list is inspected, and a direct check
            // needs that detail to have Num equal to 1 and IsTeam set.
            if (null != levelConfig && levelConfig.Detail != null)
            {
                var levelDetailConfig = SingleComponent<LevelHelper>.Instance.GetDetail(levelConfig.Chapter, levelConfig.Detail[0]);
                if (null != levelDetailConfig && levelDetailConfig.Num == 1 && levelDetailConfig.IsTeam)
                {
                    return BattleCheckKind.Direct;
                }
            }
            return BattleCheckKind.None;
        }

        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            var sMapInfo = player.Role.SecretMapInfo;
            DData db = new DData();
            int configId = args.QueryInt("configId");
            var config = SecretMapConfigCategory.Instance.Get(configId);
            int level = args.QueryInt("level");
            db.SetInt("cpt", 1); // chapter固定1
            db.SetInt("lv", level);
            db.SetInt("scpt", sMapInfo.Chapter);
            db.SetInt("slv", level);
            db.SetInt("spos", args.QueryInt("TriggerPos"));
            db.SetInt("slayer", args.QueryInt("Layer"));
            db.SetInt("sid", configId);
            // Each attribute is copied as a Fix64 under its own key into an attr block; the block
            // is left out when the dictionary is null.
            var dict = sMapInfo.GetAttrDict();
            if (null != dict)
            {
                DData attrDb = new DData();
                dict.Foreach((key, value) => attrDb.SetFix64(key, value));
                db.SetData("attr", attrDb);
            }
            return db;
        }
    }
}
