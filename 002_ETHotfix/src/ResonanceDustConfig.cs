using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The resonance crystals owed by main stage progress, in rising LevelNeed: ItemNum for each
	/// row reached.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ResonanceDustConfigCategory : ACategory<ResonanceDustConfig>
	{
		public static ResonanceDustConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ResonanceDustConfig : IConfig
	{
		protected int m_LevelNeed;
		protected int m_ItemNum;

		public int LevelNeed { get { Initialize(); return m_LevelNeed; } protected set { m_LevelNeed = value; } }
		public int ItemNum { get { Initialize(); return m_ItemNum; } protected set { m_ItemNum = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			LevelNeed = QueryInt("LevelNeed");
			ItemNum = QueryInt("ItemNum");
			return base.Initialize();
		}
	}
}
