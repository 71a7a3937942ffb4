/*
 * Front-gift theme that also stores a selected group number under the key sg.
 */
namespace ETModel
{
	public class ThemeChainGift : ThemeFrontGift
	{
		public int SelectGroup
		{
			get { return GetInt("sg"); }
			set { SetInt("sg", value); }
		}

		public ThemeChainGift(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
