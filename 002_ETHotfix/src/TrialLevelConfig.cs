/*
 * Loads the trial level table. Each row, keyed by Id, holds five percent columns that are parsed
 * together the first time any of its properties is read. Instance stays null until EndInit has
 * run.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The trial levels (the row's Id, the enemy team's ConfigId): the percents the enemy team gets.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TrialLevelConfigCategory : ACategory<TrialLevelConfig>
	{
		public static TrialLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TrialLevelConfig : IConfig
	{
		protected int m_HpPercent;
		protected int m_AtnPercent;
		protected int m_IntPercent;
		protected int m_DefPercent;
		protected int m_ResPercent;

		public int HpPercent { get { Initialize(); return m_HpPercent; } protected set { m_HpPercent = value; } }
		public int AtnPercent { get { Initialize(); return m_AtnPercent; } protected set { m_AtnPercent = value; } }
		public int IntPercent { get { Initialize(); return m_IntPercent; } protected set { m_IntPercent = value; } }
		public int DefPercent { get { Initialize(); return m_DefPercent; } protected set { m_DefPercent = value; } }
		public int ResPercent { get { Initialize(); return m_ResPercent; } protected set { m_ResPercent = value; } }

		public override bool Initialize()
		{
			// Once the row is marked initialized, this returns false without reading the columns
			// again. Otherwise all five are read by name, and base.Initialize supplies the return
			// value.
			if (m_Initialized)
				return false;
			HpPercent = QueryInt("HpPercent");
			AtnPercent = QueryInt("AtnPercent");
			IntPercent = QueryInt("IntPercent");
			DefPercent = QueryInt("DefPercent");
			ResPercent = QueryInt("ResPercent");
			return base.Initialize();
		}
	}
}
