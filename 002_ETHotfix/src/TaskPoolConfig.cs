using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class TaskPoolConfigCategory: ACategory<TaskPoolConfig>
	{
		/// <summary>
		/// Null until EndInit. Rows are keyed by task type.
		/// </summary>
		public static TaskPoolConfigCategory Instance;
		public override System.Type ConfigType => typeof(TaskPoolConfig);
		public override string ConfigFile => "TaskPoolConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One task pool row.
	/// </summary>
	public class TaskPoolConfig : IConfig
	{
	}
}
