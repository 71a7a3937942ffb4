/*
 * Sets up a Hero Poetry battle on player-style teams in chapter 280000. OnConfig takes the config
 * id, and on entering the battle the config is loaded and its BattleId replaces the level before
 * the level and config id are logged.
 */
using ETModel;

namespace ETHotfix
{
	public class HeroPoetryBattleField : PlayerBattleField
	{
		// 配置 ID，Level/Chapter 由此配置解析后填充
		public int ConfigId;

		protected HeroPoetryLevelConfig m_Config;
		protected bool m_PlayPlot;

		public override BattleType BattleType => BattleType.HeroPoetry;
		public override TeamType TeamType => (TeamType)111;

		public override bool BeforeBattleResult { get => true; }

		public override bool PreJumpBeforeFight { get => true; }

		public bool PlayPlot { get => m_PlayPlot; }

		public HeroPoetryLevelConfig Config { get => m_Config; }

		protected override void OnAwake()
		{
			base.OnAwake();
		}

		protected override void OnEnterBattle()
		{
			base.OnEnterBattle();
			BattleTime = 180;
			// Get is called with the current ConfigId, and the result's BattleId overwrites any
			// level set earlier by FillData.
			m_Config = HeroPoetryLevelConfigCategory.Instance.Get(ConfigId);
			BattleInfo.Level = m_Config.BattleId;
			BattleInfo.Chapter = 280000;
			FillLogDb.SetInt("level", this.BattleInfo.Level);
			FillLogDb.SetInt("cid", ConfigId);
		}

		public override void FillData(DData data)
		{
			base.FillData(data);
			BattleInfo.Chapter = 280000;
			BattleInfo.Level = data.QueryInt("level");
			ConfigId = data.QueryInt("cid");
		}

		protected override void OnConfig(object args)
		{
			// The plot flag is always reset to false, even when no config id is passed.
			m_PlayPlot = false;
			if (args == null) return;
			ConfigId = (int)args;
		}
	}
}
