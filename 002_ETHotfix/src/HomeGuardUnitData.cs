/*
 * Battle unit data for the home city battlefield. It empties the equipment, holy item, throne,
 * zodiac, collection, dress and emblem hooks, so none of them apply here. It can also be created
 * without a battlefield, in which case it skips registry initialization and only builds its
 * config.
 */
using ETModel;
using AttrType = ETModel.AttrType;

namespace ETHotfix
{
	/// <summary>
	/// 主城战场上单位的数据
	/// </summary>
	public class HomeGuardUnitData : BattleUnitData
	{
		public override BattleTeamData BattleTeamData => this.TeamData as HomeGuardTeamData;

		#region 属性
		/// <summary>
		/// 刷新装备属性
		/// </summary>
		protected override void OnRefreshUnitEquipsAttr()
		{
		}

		/// <summary>
		/// 刷新神器属性
		/// </summary>
		protected override void OnRefreshHolyItemAttrAndSkill()
		{
		}

		/// <summary>
		/// 获取神格技能
		/// </summary>
		public override ThroneEns GetThrone()
		{
			return null;
		}

		protected override void OnRefreshThroneAttrAndSkill()
		{
		}
		
		/// <summary>
		/// 刷新黄道属性(黄道宫殿效果)
		/// </summary>
		protected override void OnRefreshZodiacAttrAndSkill()
		{
		}
		

		/// <summary>
		/// 刷新收藏纹章技能
		/// </summary>
		protected override void OnRefreshCollectionSkill()
		{
			
		}

		/// <summary>
		/// 刷新神装属性
		/// </summary>
		protected override void OnRefreshDressAttr()
		{
		}
		
		/// <summary>
		/// 刷新黄道印记属性
		/// </summary>
		protected override void OnRefreshUnitEmblemAttrAndSkill()
		{
		}
		#endregion

		#region Awake
		public override void Awake(TeamData team)
		{
			// Does not call the base Awake. The battlefield comes from the team, and without a
			// team the camp defaults to Player.
			SetBattle(team?.BattleField);
			OnInit();
			this.m_TeamData = team;
			this.RealCamp = this.BattleCamp = team == null ? BattleCamp.Player : team.BattleCamp;
			this.Initialize();
		}

		public override void Awake(TeamData team, DData data)
		{
			base.Awake(team, data);
		}

		/// <summary>
		/// 初始化
		/// </summary>
		protected override void Initialize()
		{
			// Without a battlefield, the base initialization and its registry step are skipped,
			// and only a fresh config is created.
			if (BattleField != null)
				base.Initialize();
			else
				Cfg = UnitDataCfg.Create();
		}

		/// <summary>
		/// 刷新
		/// </summary>
		protected override void DoRefresh(bool team = false)
		{
			// Replaces the base refresh with the home guard refresh. After readiness only the site
			// step runs again, not AfterTeamReady.
			DoRefreshHomeGuard();

			if (BattleField.State >= BattleState.ReadyBattle)
			{
				BeforeReadyBattle();
			}
		}
		#endregion
	}
}
