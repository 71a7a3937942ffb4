/*
 * Theme subtype with no added members; the constructor only forwards its arguments.
 */
namespace ETModel
{
    public class RedPacketRain : Theme
	{
		public RedPacketRain(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
