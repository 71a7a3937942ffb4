using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The kuroshio battle addition by theme (the row's Id): on Type 0 the listed heroes (AddArray)
	/// and on Type 1 the listed races get BuffValue more damage; BossLevel is the boss's level.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class KuroshioAdditionConfigCategory : ACategory<KuroshioAdditionConfig>
	{
		public static KuroshioAdditionConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class KuroshioAdditionConfig : IConfig
	{
		protected int m_Type;
		protected int[] m_AddArray;
		protected Fix64 m_BuffValue;
		protected int m_BossLevel;

		// 0：英雄id；1：种族
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int[] AddArray { get { Initialize(); return m_AddArray; } protected set { m_AddArray = value; } }
		public Fix64 BuffValue { get { Initialize(); return m_BuffValue; } protected set { m_BuffValue = value; } }
		public int BossLevel { get { Initialize(); return m_BossLevel; } protected set { m_BossLevel = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			AddArray = QueryIntArrayS("AddArray");
			BuffValue = QueryFix64("BuffValue");
			BossLevel = QueryInt("BossLevel");
			return base.Initialize();
		}
	}
}
