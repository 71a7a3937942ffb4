/*
 * Hot reload rebuilds the handlers and then restarts them through Reload. Restore reads each theme
 * module's saved JSON back into that module.
 */
using System.IO;
using ETModel;

namespace ETHotfix
{
	public static partial class ZoneThemeComponentSystem
	{
		/// <summary>
		/// 热更重载：按新的处理者类重建处理者（LoadHandlers 先释放旧的），再以非启动方式开始（Reload）
		/// </summary>
		public static void Load(this ZoneThemeComponent self)
		{
			self.LoadHandlers();
			self.Reload();
		}

		/// <summary>
		/// 读回各主题模块的存档（ThemeModule.Save 写在 DataPath 下、以模块类型为文件名的 JSON）；没有存档的模块保持空
		/// </summary>
		private static async ETTask Restore(this ZoneThemeComponent self)
		{
			foreach (ThemeModule module in self.Modules.Values)
			{
				// The file is named by module.Type, or by the class name when Type is null.
				string path = Path.Combine(ThemeModule.DataPath, module.Type ?? module.GetType().Name);
				if (!File.Exists(path))
				{
					continue;
				}

				DData data = DData.RestoreJson(await File.ReadAllTextAsync(path));
				if (data != null)
				{
					await module.Read(data);
				}
			}
		}
	}
}
