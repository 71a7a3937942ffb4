using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme display tables.
	/// </summary>
	public class ThemeDisplayBaseConfigCategory : ACategory<ThemeDisplayBaseConfig>
	{
	}

	/// <summary>
	/// The base of the theme display rows; a row class overrides the columns its table holds.
	/// </summary>
	public class ThemeDisplayBaseConfig : IConfig
	{
		public virtual int No { get; protected set; }
		public virtual int Cond { get; protected set; }
		public virtual int UnitId { get; protected set; }
		public virtual int Dress { get; protected set; }
		public virtual int[] Heroes { get; protected set; }
	}
}
