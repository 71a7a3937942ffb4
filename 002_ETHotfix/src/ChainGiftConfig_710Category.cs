/*
 * Category that gives its base the ChainGiftConfig_710 row type and the
 * "Theme/ChainGiftConfig_710" path, and stores itself in Instance after base EndInit completes.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute(ETModel.ConfigType.CS)]
	public class ChainGiftConfig_710Category : ChainGiftConfigCategory
	{
		public static ChainGiftConfig_710Category Instance;

		public override Type ConfigType
		{
            get { return typeof(ChainGiftConfig_710); }
		}

        public override string ConfigFile
		{
            get { return "Theme/ChainGiftConfig_710"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
