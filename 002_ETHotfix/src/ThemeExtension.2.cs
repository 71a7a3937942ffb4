using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 角色的主题（RoleExtension.GetTheme）：ThemeComponentSystem.3 以 using static 不带接收者调用，扩展方法不能这样调用
		/// </summary>
		public static T GetTheme<T>(Role role, int id) where T : Theme
		{
			return role.GetTheme<T>(id);
		}

		/// <summary>
		/// 主题任务进度：交给 ThemeComponent 的任务进度接收者（各主题处理者）
		/// </summary>
		public static void AddThemeProg(this Role self, int taskId, int value = 1, int taskArg = 0)
		{
			SingleComponent<ThemeComponent>.Instance.AddTaskProg(self, taskId, value, taskArg);
		}
	}
}
