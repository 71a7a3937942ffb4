/*
 * Theme subtype with no added members; it only forwards its constructor.
 */
namespace ETModel
{
	public class ThemeRedPacket : Theme
	{
		public ThemeRedPacket(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
