/*
 * Runs a player battle keyed by theme: ThemeId and ThemeNo select a theme chapter config, which
 * sets the battle's level and chapter when the battle starts. OnConfig takes the ids and a
 * progress value as an int array, and FillData restores them from the keys OnEnterBattle logs.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeHeroPVPBattleField : PlayerBattleField
    {
        public int ThemeId;
        public int ThemeNo;
        public int ProgValue;
        protected ThemeChapterConfig m_Config;
        protected bool m_PlayPlot;

        public override BattleType BattleType
        {
            get { return BattleType.ThemeHeroPVP; }
        }

        public override TeamType TeamType
        {
            get { return TeamType.ThemeHero; }
        }

        public override bool CloseTacticsSet
        {
            get { return true; }
        }
        
        public override bool BeforeBattleResult
        {
            get { return this.BattleInfo?.Player?.IsUnlock(123) ?? false; }
        }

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

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            // The chapter config is resolved after base.OnEnterBattle, so level and chapter are
            // overwritten from it only after the base has run; BattleTime is fixed at 180.
            base.OnEnterBattle();
            this.BattleTime = 180;
            var config = ThemesConfigCategory.Instance.Get(this.ThemeId);
            this.m_Config = config.GetCategory2<ThemeChapterConfigCategory>().GetConfig(this.ThemeNo);
            this.BattleInfo.Level = this.m_Config.Level;
            this.BattleInfo.Chapter = this.m_Config.Chapter;
            this.NextNo = 0;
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
            // m_PlayPlot is reset on every call; a null args keeps the previous ids. Otherwise
            // three int entries are read in order: theme id, chapter number, progress value.
            this.m_PlayPlot = false;
            if (args == null)
            {
                return;
            }

            int[] param = (int[]) args;
            this.ThemeId = param[0];
            this.ThemeNo = param[1];
            this.ProgValue = param[2];
        }
    }
}
