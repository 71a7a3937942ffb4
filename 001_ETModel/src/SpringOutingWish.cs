/*
 * Wish theme that stores the selected bonus under sb, the same key IceSnowWish uses.
 */
namespace ETModel
{
	public class SpringOutingWish : Theme
	{
		public int SelectBonus
		{
			get { return GetInt("sb"); }
			set { SetInt("sb", value); }
		}

		public SpringOutingWish(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
