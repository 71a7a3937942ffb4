using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The job trial boxes (the row's Id; MaxId is the highest box).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class JobTrialBox1ConfigCategory : ACategory<JobTrialBox1Config>
	{
		public static JobTrialBox1ConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class JobTrialBox1Config : IConfig
	{
	}
}
