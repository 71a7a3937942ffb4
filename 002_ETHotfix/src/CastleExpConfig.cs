using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle (player) levels (the row's Id) and the exp each takes.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastleExpConfigCategory : ACategory<CastleExpConfig>
	{
		public static CastleExpConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastleExpConfig : IConfig
	{
		protected int m_Exp;

		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Exp = QueryInt("Exp");
			return base.Initialize();
		}
	}
}
