/*
 * Runs a theme hero troops battle in which ThemeId and ThemeNo select a theme chapter config. The
 * chapter's number picks the troop configs and seeds the level random. OnConfig takes the ids as
 * an int array, FillData restores them from the keys OnEnterBattle logs, and InitTroopsConfigs
 * resolves the configs and sets the battle's level and chapter from them.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeHeroBattleField : TroopsBattleField
    {
        public int ThemeId;
        public int ThemeNo;

        public override BattleType BattleType
        {
            get { return BattleType.ThemeHero; }
        }

        public override TeamType TeamType
        {
            get { return TeamType.ThemeHero; }
        }
        
        public override bool BeforeBattleResult
        {
            // Returns false when BattleInfo or Player is null.
            get { return this.BattleInfo?.Player?.IsUnlock(123) ?? false; }
        }
        
        public int ProgValue;
        protected ThemeChapterConfig m_Config;
        protected bool m_PlayPlot;
        
        public override bool NoOuterAttrs
        {
            get { return true; }
        }

        public int NextNo { get; set; }

        public bool PlayPlot
        {
            get { return this.m_PlayPlot; }
        }

        public ThemeChapterConfig Config
        {
            get { return this.m_Config; }
        }

        //配置读取
        protected override void InitTroopsConfigs()
        {
            // Needs ThemeId and ThemeNo to be set beforehand; the level and chapter then come from
            // the chapter config and replace any earlier values.
            var config = ThemesConfigCategory.Instance.Get(this.ThemeId);
            this.m_Config = config.GetCategory2<ThemeChapterConfigCategory>().GetConfig(this.ThemeNo);
            this.m_TroopsConfigs = config.GetCategory3<TroopsConfigCategory>().GetDatas(this.m_Config.No);
            this.BattleInfo.Level = this.m_Config.Level;
            this.BattleInfo.Chapter = this.m_Config.Chapter;
            this.NextNo = 0;
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            FillLogDb.SetInt("tId", ThemeId);
            FillLogDb.SetInt("tNo", this.ThemeNo);
            FillLogDb.SetInt("pv", this.ProgValue);
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            this.ThemeId = data.QueryInt("tId");
            this.ThemeNo = data.QueryInt("tNo");
            this.ProgValue = data.QueryInt("pv");
        }

        protected override void OnConfig(object args)
        {
            // m_PlayPlot is reset on every call; a null args keeps the previous ids.
            this.m_PlayPlot = false;
            if (args == null)
            {
                return;
            }

            // Expects at least three entries, in this order: theme id, chapter number, progress
            // value.
            int[] param = (int[]) args;
            this.ThemeId = param[0];
            this.ThemeNo = param[1];
            this.ProgValue = param[2];
        }

        protected override RandomX GetLevelRandom()
        {
            // Uses m_Config, which InitTroopsConfigs sets, so the random is seeded by the chapter
            // number.
            return new RandomX(this.m_Config.No);
        }
    }
}
