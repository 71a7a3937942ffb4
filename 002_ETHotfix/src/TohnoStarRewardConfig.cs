using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The tohno star rewards of a chapter: each (the row's Id) pays its bonus columns once the
	/// chapter's stars reach NeedStar.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TohnoStarRewardConfigCategory : ACategory<TohnoStarRewardConfig>
	{
		public static TohnoStarRewardConfigCategory Instance;

		protected Dictionary<int, List<int>> m_Chapters;

		/// <summary>
		/// The ids of a chapter's star rewards in table order; null when it has none.
		/// </summary>
		public List<int> GetChapterRewards(int chapter)
		{
			return m_Chapters.TryGetValue(chapter, out var list) ? list : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Chapters = new Dictionary<int, List<int>>();
			foreach (var config in dict.Values)
			{
				if (!m_Chapters.TryGetValue(config.Chapter, out var list))
				{
					list = new List<int>();
					m_Chapters.Add(config.Chapter, list);
				}
				list.Add(config.Id);
			}
			Instance = this;
		}
	}

	public class TohnoStarRewardConfig : IConfig
	{
		protected int m_Chapter;
		protected int m_NeedStar;

		public int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		public int NeedStar { get { Initialize(); return m_NeedStar; } protected set { m_NeedStar = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Chapter = QueryInt("Chapter");
			NeedStar = QueryInt("NeedStar");
			return base.Initialize();
		}
	}
}
