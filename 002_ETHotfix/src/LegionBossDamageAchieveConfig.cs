using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion boss damage achievements (the row's Id; MaxId is the last) and their rewards (the
	/// bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionBossDamageAchieveConfigCategory : ACategory<LegionBossDamageAchieveConfig>
	{
		public static LegionBossDamageAchieveConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionBossDamageAchieveConfig : IConfig
	{
	}
}
