using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rally match daily rank rewards, bands per theme (Group), rows as RallyMatchBonusConfig's.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RallyMatchDayBonusConfigCategory : RankGroupBonusConfigCategory
	{
		public static RallyMatchDayBonusConfigCategory Instance;
		public override Type ConfigType => typeof(RallyMatchBonusConfig);
		public override string ConfigFile => "RallyMatchDayBonusConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
