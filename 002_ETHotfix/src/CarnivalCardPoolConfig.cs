using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The cards of the carnival card game: a card's kind (Type, counted per day and in total when a
	/// pair is matched), its Score, and whether matching it adds time instead (IsTiming). Columns
	/// guessed from ThemeComponentSystem's card verify.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CarnivalCardPoolConfigCategory : ACategory<CarnivalCardPoolConfig>
	{
		public static CarnivalCardPoolConfigCategory Instance;

		public override string ConfigFile => "Theme/CarnivalCardPoolConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CarnivalCardPoolConfig : IConfig
	{
		protected int m_Type;
		protected int m_Score;
		protected bool m_IsTiming;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		public bool IsTiming { get { Initialize(); return m_IsTiming; } protected set { m_IsTiming = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Score = QueryInt("Score");
			IsTiming = QueryBoolean("IsTiming");
			return base.Initialize();
		}
	}
}
