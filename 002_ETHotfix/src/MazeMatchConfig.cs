using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The power ranges (percent of the player's best power) a maze battle matches an opponent
	/// in, by maze storey (Storey), node battle level (Level) and the battle's number in the maze
	/// (Count: the row of the largest Count not above it); TempStart/TempEnd for the player's
	/// first maze fight. Column names and the choice by Count are guessed from the caller.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class MazeMatchConfigCategory : ACategory<MazeMatchConfig>
	{
		public static MazeMatchConfigCategory Instance;

		/// <summary>
		/// The row of the storey and level with the largest Count not above count (the one with
		/// the smallest Count when all are above); null when the storey and level have none.
		/// </summary>
		public MazeMatchConfig GetConfig(int storey, int level, int count)
		{
			Initialize();
			MazeMatchConfig result = null;
			MazeMatchConfig lowest = null;
			foreach (MazeMatchConfig config in dict.Values)
			{
				if (config.Storey != storey || config.Level != level)
					continue;
				if (lowest == null || config.Count < lowest.Count)
					lowest = config;
				if (config.Count <= count && (result == null || config.Count > result.Count))
					result = config;
			}
			return result ?? lowest;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class MazeMatchConfig : IConfig
	{
		protected int m_Storey;
		protected int m_Level;
		protected int m_Count;
		protected int m_Start;
		protected int m_End;
		protected int m_TempStart;
		protected int m_TempEnd;

		public int Storey { get { Initialize(); return m_Storey; } protected set { m_Storey = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Count { get { Initialize(); return m_Count; } protected set { m_Count = value; } }
		public int Start { get { Initialize(); return m_Start; } protected set { m_Start = value; } }
		public int End { get { Initialize(); return m_End; } protected set { m_End = value; } }
		public int TempStart { get { Initialize(); return m_TempStart; } protected set { m_TempStart = value; } }
		public int TempEnd { get { Initialize(); return m_TempEnd; } protected set { m_TempEnd = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Storey = QueryInt("Storey");
			Level = QueryInt("Level");
			Count = QueryInt("Count");
			Start = QueryInt("Start");
			End = QueryInt("End");
			TempStart = QueryInt("TempStart");
			TempEnd = QueryInt("TempEnd");
			return base.Initialize();
		}
	}
}
