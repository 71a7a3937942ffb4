using System;
using System.Collections.Generic;
using System.IO;

namespace ETModel
{
	/// <summary>
	/// 主题模块：活动之间共享的数据，按活动（ID + 开始时间）分条保存，
	/// 每个模块存为 DataPath 下以其类型名命名的文件
	/// </summary>
	public abstract class ThemeModule
	{
		/// <summary>
		/// 模块数据目录
		/// </summary>
		public static string DataPath = "../Data/Theme";

		/// <summary>
		/// 模块名称
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// 模块类型（读取时的存档名）
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// 实现/继承该类型的模块类
		/// </summary>
		public static List<Type> GetTypes(Type type)
		{
			return Game.EventSystem.GetSubclass(type);
		}

		/// <summary>
		/// 活动开始：该活动的数据成为进行中的数据（没有则新建）
		/// </summary>
		public abstract void Start(int id, long startTime);

		/// <summary>
		/// 活动结束：不再有进行中的数据
		/// </summary>
		public abstract void Stop(int id);

		/// <summary>
		/// 某期活动的数据，没有则为 null
		/// </summary>
		public abstract ThemeModuleData Get(int id, long startTime);

		/// <summary>
		/// 清空所有数据
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// 读取存档
		/// </summary>
		public abstract ETTask Read(DData data);

		/// <summary>
		/// 导出存档（all 为 false 时没有改动返回 null），并清除改动标记
		/// </summary>
		protected abstract DData Export(bool all);

		private string FilePath => Path.Combine(DataPath, Type ?? GetType().Name);

		public void Save()
		{
			DData data = Export(false);
			if (data == null)
				return;
			Directory.CreateDirectory(DataPath);
			File.WriteAllText(FilePath, DData.SaveJson(data));
		}

		public async ETTask SaveAsync(bool all)
		{
			DData data = Export(all);
			if (data == null)
				return;
			Directory.CreateDirectory(DataPath);
			await File.WriteAllTextAsync(FilePath, DData.SaveJson(data));
		}
	}
}
