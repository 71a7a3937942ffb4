/*
 * Registers the MergeBigWatermelonElementConfig table on the generic ACategory base and publishes
 * the category through the static Instance field after EndInit.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MergeBigWatermelonElementConfigCategory : ACategory<MergeBigWatermelonElementConfig>
	{
		public new static MergeBigWatermelonElementConfigCategory Instance;
		public override Type ConfigType => typeof(MergeBigWatermelonElementConfig);
		public override string ConfigFile => "Theme/MergeBigWatermelonElementConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
