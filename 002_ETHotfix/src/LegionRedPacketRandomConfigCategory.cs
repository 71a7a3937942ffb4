/*
 * Keeps the loaded red packet split table in the static Instance once loading ends.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionRedPacketRandomConfigCategory : ACategory<LegionRedPacketRandomConfig>
	{
		public static LegionRedPacketRandomConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
