using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme display chapter tables.
	/// </summary>
	public class ThemeDisplayBaseChapterConfigCategory : ACategory<ThemeDisplayBaseChapterConfig>
	{
		/// <summary>
		/// The chapter row of that id, or null.
		/// </summary>
		public ThemeDisplayBaseChapterConfig GetConfig(int id)
		{
			return Get(id);
		}
	}

	/// <summary>
	/// The base of the theme display chapter rows; a row class overrides the columns its table
	/// holds.
	/// </summary>
	public class ThemeDisplayBaseChapterConfig : IConfig
	{
		public virtual int No { get; protected set; }
		public virtual string Name { get; protected set; }
		public virtual int Chapter { get; protected set; }
		public virtual int Level { get; protected set; }
		public virtual int Map { get; protected set; }
		public virtual int Self { get; protected set; }
		public virtual int Enemy { get; protected set; }
		public virtual int Delay { get; protected set; }
		public virtual bool Repeat { get; protected set; }
	}
}
