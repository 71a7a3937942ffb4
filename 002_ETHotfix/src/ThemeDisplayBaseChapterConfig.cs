using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme display chapter tables.
	/// </summary>
	public class ThemeDisplayBaseChapterConfigCategory : ACategory<ThemeDisplayBaseChapterConfig>
	{
		/// <summary>
		/// The chapter of the number (its No), or null, as ThemeChapterConfigCategory finds its chapters.
		/// </summary>
		public ThemeDisplayBaseChapterConfig GetConfig(int no)
		{
			foreach (ThemeDisplayBaseChapterConfig config in dict.Values)
			{
				if (config.No == no)
					return config;
			}
			return null;
		}
	}

	/// <summary>
	/// The base of the theme display chapter rows: theme chapters (ThemeDisplayBattleField plays
	/// one); a row class overrides the columns its table holds.
	/// </summary>
	public class ThemeDisplayBaseChapterConfig : ThemeChapterConfig
	{
		public virtual string Name { get; protected set; }
		public virtual int Map { get; protected set; }
		public virtual int Self { get; protected set; }
		public virtual int Enemy { get; protected set; }
		public virtual int Delay { get; protected set; }
	}
}
