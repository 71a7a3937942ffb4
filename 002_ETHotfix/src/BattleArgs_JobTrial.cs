/*
 * Prepares JobTrial battles, checked directly within 180 seconds; every extra field is copied from
 * the request without explicit fallbacks.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.JobTrial)]
    public class BattleArgs_JobTrial : BaseBattleArgs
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
            DData ext = new DData();
            ext.SetInt("jobtype", args.QueryInt("jt")); //避免与其他jobtype重复
            ext.SetInt("jconfigid", args.QueryInt("jconfigid"));
            // The request key chapter is stored as cpt, matching the key the other battle kinds
            // here use for the chapter.
            ext.SetInt("cpt", args.QueryInt("chapter"));
            ext.SetInt("lv", args.QueryInt("lv"));
            return ext;
        }
    }
}
