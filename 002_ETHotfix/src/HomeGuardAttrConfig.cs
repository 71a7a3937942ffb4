using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The home guard units by quality (the row's Id): their hp and attack at level 0 and per level.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HomeGuardAttrConfigCategory : ACategory<HomeGuardAttrConfig>
	{
		public static HomeGuardAttrConfigCategory Instance;

		/// <summary>
		/// The row of a quality (its Id), or null.
		/// </summary>
		public HomeGuardAttrConfig GetConfig(int quality)
		{
			return Get(quality);
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HomeGuardAttrConfig : IConfig
	{
		protected int m_StartHp;
		protected int m_UpHp;
		protected int m_StartAtk;
		protected int m_UpAtk;

		public int StartHp { get { Initialize(); return m_StartHp; } protected set { m_StartHp = value; } }
		// 每级
		public int UpHp { get { Initialize(); return m_UpHp; } protected set { m_UpHp = value; } }
		public int StartAtk { get { Initialize(); return m_StartAtk; } protected set { m_StartAtk = value; } }
		// 每级
		public int UpAtk { get { Initialize(); return m_UpAtk; } protected set { m_UpAtk = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			StartHp = QueryInt("StartHp");
			UpHp = QueryInt("UpHp");
			StartAtk = QueryInt("StartAtk");
			UpAtk = QueryInt("UpAtk");
			return base.Initialize();
		}
	}
}
