/*
 * CarnivalDraw subtype with no members beyond a constructor that forwards its arguments.
 */
namespace ETModel
{
	public class HalloweenDraw : CarnivalDraw
	{
		public HalloweenDraw(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
