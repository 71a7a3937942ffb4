using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The tasks a theme task can name (its TaskId), with how a task's argument is matched
	/// (ArgType: 0 any, 1 equal, 2 up to the task's TaskArg, ...).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeTaskPoolConfigCategory : ACategory<ThemeTaskPoolConfig>
	{
		public static ThemeTaskPoolConfigCategory Instance;

		public override string ConfigFile => "Theme/ThemeTaskPoolConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ThemeTaskPoolConfig : IConfig
	{
		protected int m_ArgType;

		public int ArgType { get { Initialize(); return m_ArgType; } protected set { m_ArgType = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ArgType = QueryInt("ArgType");
			return base.Initialize();
		}
	}
}
