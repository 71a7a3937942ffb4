/*
 * Holds the maze remains config table and publishes it through Instance once loading ends.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class MazeRemainsConfigCategory : ACategory<MazeRemainsConfig>
	{
		public static MazeRemainsConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
