/*
 * Front-gift theme that stores the selected unit under p1, next to the inherited p2 selection.
 */
namespace ETModel
{
	public class ThemeHeroBoostGift: ThemeFrontGift
    {
		public int SelectUnit
        {
			get { return GetInt("p1"); }
			set { SetInt("p1", value); }
		}

		public ThemeHeroBoostGift(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
