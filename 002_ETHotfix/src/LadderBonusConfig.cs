using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The ladder's random rewards (the row's Id, from 1 to Count) as bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LadderBonusConfigCategory : ACategory<LadderBonusConfig>
	{
		public static LadderBonusConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LadderBonusConfig : IConfig
	{
	}
}
