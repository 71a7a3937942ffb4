/*
 * Runs a theme display battle in which a ThemeDisplay passed to OnConfig supplies the chapter
 * config for the current level, looked up when the battle starts. FillData restores the level from
 * the "lv" key that OnEnterBattle logs and fixes the chapter at 110000.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeDisplayBattleField : PlayerBattleField
    {
        private ThemeChapterConfig m_Config;
        private ThemeDisplay m_Theme;
        public override BattleType BattleType
        {
            get { return BattleType.ThemeDisplay; }
        }

        public override TeamType TeamType
        {
            get { return TeamType.NewbiePVE; }
        }

        public override bool AutoPlayerTeam
        {
            get { return false; }
        }
        
        public override bool CloseTacticsSet
        {
            get { return true; }
        }

        public ThemeChapterConfig Config
        {
            get { return this.m_Config; }
        }

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnConfig(object args)
        {
            // OnEnterBattle reads m_Theme, so args must be a ThemeDisplay; anything else,
            // including null, stores null.
            this.m_Theme = args as ThemeDisplay;
        }

        protected override void OnEnterBattle()
        {
            FillLogDb.SetInt("lv", this.BattleInfo.Level);
            base.OnEnterBattle();
            this.BattleTime = 180;
            // Looked up after the base call, using the level as it stands at that point.
            this.m_Config = this.m_Theme.GetConfig().GetCategory2<ThemeDisplayBaseChapterConfigCategory>()
                    .GetConfig(this.BattleInfo.Level);
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            this.BattleInfo.Chapter = 110000;
            this.BattleInfo.Level = data.QueryInt("lv");
        }
    }
}
