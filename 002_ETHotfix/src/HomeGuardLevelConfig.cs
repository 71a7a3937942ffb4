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

		public int LockSlot { get { Initialize(); return m_LockSlot; } protected set { m_LockSlot = value; } }
		// 通关赠送的单位
		public int[] AddUnit { get { Initialize(); return m_AddUnit; } protected set { m_AddUnit = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			LockSlot = QueryInt("LockSlot");
			AddUnit = QueryIntArrayS("AddUnit");
			return base.Initialize();
		}
	}
}
