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
	}

	public class HomeGuardHeroConfig : IConfig
	{
		protected int m_Unit;
		protected bool m_IsStar;

		public int Unit { get { Initialize(); return m_Unit; } protected set { m_Unit = value; } }
		// 解锁时赠送
		public bool IsStar { get { Initialize(); return m_IsStar; } protected set { m_IsStar = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Unit = QueryInt("Unit");
			IsStar = QueryBoolean("IsStar");
			return base.Initialize();
		}
	}
}
