using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The holy vault draw levels (the row's Id): raising the draw to one needs the vault passed past
	/// Level of Difficulty.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HolyVaultDrawLevelConfigCategory : ACategory<HolyVaultDrawLevelConfig>
	{
		public static HolyVaultDrawLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HolyVaultDrawLevelConfig : IConfig
	{
		protected int m_Difficulty;
		protected int m_Level;

		public int Difficulty { get { Initialize(); return m_Difficulty; } protected set { m_Difficulty = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Difficulty = QueryInt("Difficulty");
			Level = QueryInt("Level");
			return base.Initialize();
		}
	}
}
