/*
 * ThemeShop subtype with no added state; its constructor only forwards arguments.
 */
namespace ETModel
{
	public class ThemeLimitedPassShop : ThemeShop
	{
		public ThemeLimitedPassShop(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
