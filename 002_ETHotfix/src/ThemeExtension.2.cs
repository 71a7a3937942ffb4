using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 主题任务进度：交给 ThemeComponent 的任务进度接收者（各主题处理者）
		/// </summary>
		public static void AddThemeProg(this Role self, int taskId, int value = 1, int taskArg = 0)
		{
			SingleComponent<ThemeComponent>.Instance.AddTaskProg(self, taskId, value, taskArg);
		}
	}
}
