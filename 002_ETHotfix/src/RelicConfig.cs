using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The relics (至宝), by class id.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RelicConfigCategory : ACategory<RelicConfig>
	{
		public static RelicConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RelicConfig : IConfig
	{
	}
}
