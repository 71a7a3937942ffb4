using System;
using System.Collections.Generic;
using System.Reflection;

namespace ETModel
{
	/// <summary>
	/// 主题活动管理：活动处理者、开启中的活动、主题模块、主题实体的构造器与任务进度的接收者
	/// </summary>
	public class ThemeComponent : SingleComponent<ThemeComponent>
	{
		/// <summary>
		/// 主题处理者集（键为活动ID）
		/// </summary>
		public Dictionary<int, IThemeHandler> Handlers = new Dictionary<int, IThemeHandler>();

		/// <summary>
		/// 开启中的活动
		/// </summary>
		public Dictionary<int, IThemeHandler> Opening = new Dictionary<int, IThemeHandler>();

		/// <summary>
		/// 模块集（键为模块类型名）
		/// </summary>
		public Dictionary<string, ThemeModule> Modules = new Dictionary<string, ThemeModule>();

		/// <summary>
		/// 主题实体构造器（键为实体类型名，参数为 container, index, entityDB）
		/// </summary>
		public Dictionary<string, ConstructorInfo> Constructors = new Dictionary<string, ConstructorInfo>();

		/// <summary>
		/// 任务进度接收者（role, taskId, value, taskArg）
		/// </summary>
		public Action<Role, int, int, int> TaskReceivers;
	}
}
