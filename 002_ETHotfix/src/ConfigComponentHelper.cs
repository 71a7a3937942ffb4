using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class ConfigComponentAwakeSystem : AwakeSystem<ConfigComponent>
	{
		public override void Awake(ConfigComponent self)
		{
			self.Load();
		}
	}

	/// <summary>
	/// A reload loads the tables again as the new generation's types, before the other components' loads read them.
	/// </summary>
	[ObjectSystem]
	public class ConfigComponentLoadSystem : LoadSystem<ConfigComponent>
	{
		public override void Load(ConfigComponent self)
		{
			self.Load();
		}
	}

	/// <summary>
	/// Loads the tables marked [Config] into ConfigComponent and looks them up.
	/// </summary>
	public static class ConfigComponentHelper
	{
		/// <summary>
		/// Every table reads its rows first, then every table builds its indexes (which may read
		/// other tables), then every table validates. Loading again replaces all tables.
		/// </summary>
		public static void Load(this ConfigComponent self)
		{
			self.AllConfig.Clear();
			self.Name2Config.Clear();
			List<ACategory> categories = new List<ACategory>();
			foreach (Type type in Game.EventSystem.GetTypes(typeof (ConfigAttribute)))
			{
				ACategory category = (ACategory) Activator.CreateInstance(type);
				category.BeginInit();
				self.AllConfig[category.ConfigType] = category;
				self.Name2Config[category.ConfigType.Name] = category;
				categories.Add(category);
			}

			int rows = 0;
			foreach (ACategory category in categories)
			{
				category.EndInit();
				rows += category.GetAll().Length;
			}

			foreach (ACategory category in categories)
			{
				category.Validate();
			}

			Log.Info($"loaded configs: {categories.Count} tables, {rows} rows");
		}

		/// <summary>
		/// The row of table T with the id, or null when T has no table or no such row.
		/// </summary>
		public static T Get<T>(this ConfigComponent self, int id) where T : IConfig
		{
			return self.AllConfig.TryGetValue(typeof (T), out ACategory category) ? (T) category.TryGet(id) : null;
		}

		public static IConfig[] GetAll(this ConfigComponent self, Type type)
		{
			return self.AllConfig[type].GetAll();
		}

		/// <summary>
		/// The table named by its row class's name, or null (also for no name).
		/// </summary>
		public static T GetCategory<T>(this ConfigComponent self, string name) where T : ACategory
		{
			return name != null && self.Name2Config.TryGetValue(name, out ACategory category) ? category as T : null;
		}
	}
}
