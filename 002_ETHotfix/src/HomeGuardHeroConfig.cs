using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The home guard heroes: the unit of each (Unit), and whether it is given when the home guard
	/// unlocks (IsStar).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HomeGuardHeroConfigCategory : ACategory<HomeGuardHeroConfig>
	{
		public static HomeGuardHeroConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The main skill group that replaces slot 1 for this unit's home guard hero; 0 when none.
		/// </summary>
		public int GetMainSKill(int unitId)
		{
			foreach (HomeGuardHeroConfig config in this.Values)
			{
				if (config.Unit == unitId)
					return config.MainSkill;
			}
			return 0;
		}
	}

	public class HomeGuardHeroConfig : IConfig
	{
		protected int m_Unit;
		protected bool m_IsStar;
		protected int m_MainSkill;

		public int Unit { get { Initialize(); return m_Unit; } protected set { m_Unit = value; } }
		// 解锁时赠送
		public bool IsStar { get { Initialize(); return m_IsStar; } protected set { m_IsStar = value; } }
		// 主技能 (the column name is guessed from GetMainSKill)
		public int MainSkill { get { Initialize(); return m_MainSkill; } protected set { m_MainSkill = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Unit = QueryInt("Unit");
			IsStar = QueryBoolean("IsStar");
			MainSkill = QueryInt("MainSkill");
			return base.Initialize();
		}
	}
}
