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
	/// The base of the theme display rows (theme rows: HeroDrillRules reads them among a theme's
	/// rows); a row class overrides the columns its table holds.
	/// </summary>
	public class ThemeDisplayBaseConfig : ThemeConfig
	{
		public virtual int UnitId { get; protected set; }
		public virtual int Dress { get; protected set; }
		public virtual int[] Heroes { get; protected set; }
	}
}
