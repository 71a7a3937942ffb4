/*
 * ThemeCustomGift subtype with no added state; the chain and hero-boost gifts build on it.
 */
namespace ETModel
{
	public class ThemeFrontGift : ThemeCustomGift
    {
		public ThemeFrontGift(DContainer container, string index, DData db)
			: base(container, index, db)
		{
        }
    }
}
