/*
 * Groups the Tohno level rows by chapter so that one lookup returns all of a chapter's levels, and
 * parses each row's columns only when they are first read. OnInitialized rebuilds the index from
 * dict by reading each row's Chapter, and that read triggers the row's Initialize. Instance is set
 * only at the end of EndInit, after base.EndInit.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class TohnoLevelConfigCategory : ACategory<TohnoLevelConfig>
	{
		public static TohnoLevelConfigCategory Instance;

		/// <summary>
		/// Maps a chapter to its levels. Only OnInitialized fills it, so it stays empty until that
		/// has run.
		/// </summary>
		private readonly Dictionary<int, List<TohnoLevelConfig>> m_Chapters = new Dictionary<int, List<TohnoLevelConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Clearing first keeps a repeated OnInitialized from adding every row a second time.
			m_Chapters.Clear();
			foreach (TohnoLevelConfig config in dict.Values)
			{
				// Each list keeps dict's enumeration order, not SubId order, so callers must not
				// assume the levels are sorted.
				if (!m_Chapters.TryGetValue(config.Chapter, out List<TohnoLevelConfig> levels))
				{
					levels = new List<TohnoLevelConfig>();
					m_Chapters.Add(config.Chapter, levels);
				}
				levels.Add(config);
			}
		}

		/// <summary>
		/// The levels of one chapter (empty for a chapter without levels).
		/// </summary>
		public List<TohnoLevelConfig> GetLevel(int chapter)
		{
			// Returns the stored list itself, so changes a caller makes to it change the index. A
			// chapter with no levels gets a new empty list on each call.
			return m_Chapters.TryGetValue(chapter, out List<TohnoLevelConfig> levels) ? levels : new List<TohnoLevelConfig>();
		}
	}

	/// <summary>
	/// One level of a Tohno chapter: its place (Chapter/SubId), its battles and the conditions of
	/// stars 2 and 3. The rewards are the row's bonus columns.
	/// </summary>
	public class TohnoLevelConfig : IConfig
	{
		protected int m_Chapter;
		protected int m_SubId;
		protected int[] m_Battles;
		protected int m_StarType2;
		protected int[] m_StarValue2;
		protected int m_StarType3;
		protected int[] m_StarValue3;

		public int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		public int SubId { get { Initialize(); return m_SubId; } protected set { m_SubId = value; } }
		// 关卡（95000 章）
		public int[] Battles { get { Initialize(); return m_Battles; } protected set { m_Battles = value; } }
		// 二星、三星条件
		public int StarType2 { get { Initialize(); return m_StarType2; } protected set { m_StarType2 = value; } }
		public int[] StarValue2 { get { Initialize(); return m_StarValue2; } protected set { m_StarValue2 = value; } }
		public int StarType3 { get { Initialize(); return m_StarType3; } protected set { m_StarType3 = value; } }
		public int[] StarValue3 { get { Initialize(); return m_StarValue3; } protected set { m_StarValue3 = value; } }

		public override bool Initialize()
		{
			// Once the row is marked initialized, this returns false and nothing is read again.
			// Otherwise every column is read and base.Initialize gives the result.
			if (m_Initialized)
				return false;
			Chapter = QueryInt("Chapter");
			SubId = QueryInt("SubId");
			Battles = QueryIntArrayS("Battles");
			StarType2 = QueryInt("StarType2");
			StarValue2 = QueryIntArrayS("StarValue2");
			StarType3 = QueryInt("StarType3");
			StarValue3 = QueryIntArrayS("StarValue3");
			return base.Initialize();
		}
	}
}
