using System;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 主题实体的构造器（ThemeContainer 按配置类型构造）；重载配置时（reload）再重建处理者，
		/// 启动时处理者由 Init 在恢复主题模块之后加载
		/// </summary>
		public static void Load(this ThemeComponent self, bool reload = false)
		{
			self.LoadConstructors();
			ThemeContainer.Creator = (container, index, entityDB) => self.Construct(container, index, entityDB);
			if (reload)
			{
				self.LoadHandlers(true);
			}
		}

		private static void LoadConstructors(this ThemeComponent self)
		{
			self.Constructors.Clear();
			Type[] argTypes = { typeof(DContainer), typeof(string), typeof(DData) };
			foreach (Type type in Game.EventSystem.GetSubclass(typeof(Theme)))
			{
				ConstructorInfo constructor = type.GetConstructor(argTypes);
				if (constructor != null)
				{
					self.Constructors[type.Name] = constructor;
				}
			}
		}

		/// <summary>
		/// 模块加入：Restore 以存档名（类型名，如 RallyRushModule）登记后，再以模块名称（Name，如 "RallyRush"）
		/// 登记，GetModule 按名称取模块
		/// </summary>
		private static void Add(this ThemeComponent self, ThemeModule module)
		{
			// Guessed from GetModule's callers, which all pass the module's Name; both keys point at the one module.
			if (!self.Modules.ContainsKey(module.Name))
			{
				self.Modules.Add(module.Name, module);
			}
		}

		/// <summary>
		/// 释放全部处理者（任务进度的接收者随之清除，处理者初始化时重新登记）；clearModules 时也清除主题模块
		/// </summary>
		public static void Clear(this ThemeComponent self, bool clearModules)
		{
			foreach (IThemeHandler handler in self.Handlers.Values)
			{
				handler.Dispose();
			}
			self.Handlers.Clear();
			self.Opening.Clear();
			self.TaskReceivers = null;

			if (clearModules)
			{
				self.Modules.Clear();
			}
		}
	}
}
