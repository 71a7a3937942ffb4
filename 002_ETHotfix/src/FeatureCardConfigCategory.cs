/*
 * Loads the feature card config table and keeps the loaded category in Instance.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class FeatureCardConfigCategory : ACategory<FeatureCardConfig>
	{
		public static FeatureCardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Instance stays null until EndInit runs.
			Instance = this;
		}
	}
}
