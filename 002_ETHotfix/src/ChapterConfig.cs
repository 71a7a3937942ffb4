using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ChapterConfigCategory : ACategory<ChapterConfig>
	{
		public static ChapterConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One main-line chapter (its Id): how many levels come before it and how many it holds.
	/// </summary>
	public class ChapterConfig : IConfig
	{
		protected int m_PreLevelNum;
		protected int m_LevelNum;

		// 之前章节的关卡总数、本章关卡数（列名同属性名，为推测）
		public int PreLevelNum { get { Initialize(); return m_PreLevelNum; } protected set { m_PreLevelNum = value; } }
		public int LevelNum { get { Initialize(); return m_LevelNum; } protected set { m_LevelNum = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			PreLevelNum = QueryInt("PreLevelNum");
			LevelNum = QueryInt("LevelNum");
			return base.Initialize();
		}
	}
}
