/*
 * ThemeLuckyCode subtype with no added members; it only forwards its constructor.
 */
namespace ETModel
{
	public class ThemeZoneLuckyCode : ThemeLuckyCode
	{
		public ThemeZoneLuckyCode(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
