using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme tables; each theme table's category derives from it and names its
	/// own row class and data file.
	/// </summary>
	public class ThemeConfigCategory : ACategory<ThemeConfig>
	{
	}

	/// <summary>
	/// The base of the theme tables' rows: the columns theme code reads from any theme row. A row
	/// class overrides those its table holds and reads them in its Initialize; the others stay 0
	/// or null.
	/// </summary>
	public class ThemeConfig : IConfig
	{
		public virtual int No { get; protected set; }
		public virtual int Loops { get; protected set; }
		public virtual int Group { get; protected set; }
		public virtual int Reset { get; protected set; }
		public virtual int Cond { get; protected set; }
		public virtual int Cond2 { get; protected set; }
		public virtual string Name { get; protected set; }
		public virtual string Desc { get; protected set; }
		public virtual string Icon { get; protected set; }
		public virtual string Product { get; protected set; }
		public virtual int Price { get; protected set; }
		public virtual int Worth { get; protected set; }
		public virtual int UnlockType { get; protected set; }
		public virtual int UnlockValue { get; protected set; }
		public virtual int[] CostItems { get; protected set; }
		public virtual int[] CostNums { get; protected set; }
		public virtual int[] Custom { get; protected set; }
		public virtual bool Effect { get; protected set; }
	}
}
