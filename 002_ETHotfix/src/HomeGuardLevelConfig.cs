using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The home guard by level (the row's Id): the slot its battle needs unlocked (LockSlot), its
	/// rewards (the bonus columns) and the units it adds.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HomeGuardLevelConfigCategory : ACategory<HomeGuardLevelConfig>
	{
		public static HomeGuardLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HomeGuardLevelConfig : IConfig
	{
		protected int m_LockSlot;
		protected int[] m_AddUnit;
		protected int m_UnitLevel;
		protected int m_UnitQuality;

		public int LockSlot { get { Initialize(); return m_LockSlot; } protected set { m_LockSlot = value; } }
		// 通关赠送的单位
		public int[] AddUnit { get { Initialize(); return m_AddUnit; } protected set { m_AddUnit = value; } }
		// 列名 UnitLevel、UnitQuality 为推测：the level and quality the team's units fight the level at
		public int UnitLevel { get { Initialize(); return m_UnitLevel; } protected set { m_UnitLevel = value; } }
		public int UnitQuality { get { Initialize(); return m_UnitQuality; } protected set { m_UnitQuality = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			LockSlot = QueryInt("LockSlot");
			AddUnit = QueryIntArrayS("AddUnit");
			UnitLevel = QueryInt("UnitLevel");
			UnitQuality = QueryInt("UnitQuality");
			return base.Initialize();
		}
	}
}
