/*
 * Gift theme that holds the chosen custom selection as a nested DData record under p2.
 */
namespace ETModel
{
	public class ThemeCustomGift : ThemeGift
    {
		public DData SelectCustom
		{
			get { return GetData("p2"); }
			set { SetData("p2", value); }
		}

		public ThemeCustomGift(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
    }
}
