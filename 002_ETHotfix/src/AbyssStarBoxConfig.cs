using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The abyss star boxes (the row's Id, from 1 to Count): the stars that open one and its rewards
	/// (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class AbyssStarBoxConfigCategory : ACategory<AbyssStarBoxConfig>
	{
		public static AbyssStarBoxConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class AbyssStarBoxConfig : IConfig
	{
		protected int m_Star;

		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Star = QueryInt("Star");
			return base.Initialize();
		}
	}
}
