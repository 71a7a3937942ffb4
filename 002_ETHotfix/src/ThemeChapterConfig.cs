using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme chapter tables: the chapters of a theme by their number.
	/// </summary>
	public class ThemeChapterConfigCategory : ACategory<ThemeChapterConfig>
	{
		private readonly Dictionary<int, ThemeChapterConfig> m_NoConfigs = new Dictionary<int, ThemeChapterConfig>();

		public override void EndInit()
		{
			base.EndInit();
			m_NoConfigs.Clear();
			foreach (ThemeChapterConfig config in dict.Values)
			{
				m_NoConfigs[config.No] = config;
				config.Category = this;
			}
		}

		/// <summary>
		/// The chapter of the number, or null.
		/// </summary>
		public ThemeChapterConfig GetConfig(int no)
		{
			return m_NoConfigs.TryGetValue(no, out var config) ? config : null;
		}

		/// <summary>
		/// The chapter numbered next after no (the least number above it), or null.
		/// </summary>
		public ThemeChapterConfig GetNextConfig(int no)
		{
			ThemeChapterConfig next = null;
			foreach (ThemeChapterConfig config in m_NoConfigs.Values)
			{
				if (config.No > no && (next == null || config.No < next.No))
				{
					next = config;
				}
			}
			return next;
		}

		/// <summary>
		/// The seconds after the theme's start before the battle chapter opens: the largest
		/// UnlockDelay of its rows (0: open from the start).
		/// </summary>
		public int GetUnlockDelay(int chapter)
		{
			int delay = 0;
			foreach (ThemeChapterConfig config in m_NoConfigs.Values)
			{
				if (config.Chapter == chapter && config.UnlockDelay > delay)
				{
					delay = config.UnlockDelay;
				}
			}
			return delay;
		}
	}

	/// <summary>
	/// One chapter of a theme: its number, the battle chapter and level it plays, and whether it
	/// can be played again.
	/// </summary>
	public class ThemeChapterConfig : IConfig
	{
		protected int m_No;
		protected int m_Chapter;
		protected int m_Level;
		protected bool m_Repeat;
		protected int m_PvpId;
		protected int m_UnlockDelay;

		// 所属的章节表（GetNext 按它找下一章）
		public ThemeChapterConfigCategory Category { get; set; }

		// Virtual: the theme display chapters (ThemeDisplayBaseChapterConfig) are chapters that read their own columns.
		public virtual int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public virtual int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		public virtual int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public virtual bool Repeat { get { Initialize(); return m_Repeat; } protected set { m_Repeat = value; } }
		// 竞技场关卡: the level (of chapter 260000) a hero PVP chapter plays (column name as the member)
		public virtual int PvpId { get { Initialize(); return m_PvpId; } protected set { m_PvpId = value; } }
		// 章节开放的延迟秒数（自活动开始；列名为推测）
		public int UnlockDelay { get { Initialize(); return m_UnlockDelay; } protected set { m_UnlockDelay = value; } }

		/// <summary>
		/// 下一章：同一章节表中编号紧随其后的一章（没有时为 null）
		/// </summary>
		public ThemeChapterConfig GetNext()
		{
			return Category?.GetNextConfig(No);
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			No = QueryInt("No");
			Chapter = QueryInt("Chapter");
			Level = QueryInt("Level");
			Repeat = QueryBoolean("Repeat");
			PvpId = QueryInt("PvpId");
			UnlockDelay = QueryInt("UnlockDelay");
			return base.Initialize();
		}
	}
}
