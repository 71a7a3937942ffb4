using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion aid achievements (the row's Id) and their rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionAidAchieveConfigCategory : ACategory<LegionAidAchieveConfig>
	{
		public static LegionAidAchieveConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionAidAchieveConfig : IConfig
	{
	}
}
