/*
 * Registers the MidAutumnStackRankConfig table with a rank-group bonus category and exposes it
 * through Instance after EndInit. Its Config attribute carries a different value from the other
 * categories here.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(1073742080)]
	public class MidAutumnStackRankConfigCategory : RankGroupBonusConfigCategory
	{
		public new static MidAutumnStackRankConfigCategory Instance;

		public override Type ConfigType => typeof(MidAutumnStackRankConfig);

		public override string ConfigFile => "Theme/MidAutumnStackRankConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
