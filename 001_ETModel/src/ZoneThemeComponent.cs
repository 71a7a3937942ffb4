using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 天域主题管理服务
	/// </summary>
	public class ZoneThemeComponent : SingleComponent<ZoneThemeComponent>
	{
		/// <summary>
		/// 模块集
		/// </summary>
		public Dictionary<string, ThemeModule> Modules = new Dictionary<string, ThemeModule>();
		
		/// <summary>
		/// 事件扫描器
		/// </summary>
		public Scanner Scanner = null;

		/// <summary>
		/// 主题处理者集
		/// </summary>
		public Dictionary<int, IZoneThemeHandler> Handlers = new Dictionary<int, IZoneThemeHandler>();

		/// <summary>
		/// 主题玩法数据集
		/// </summary>
		public Dictionary<int, ZoneGameplayDomain> Datas = new Dictionary<int, ZoneGameplayDomain>();
		/// <summary>
		/// 获取玩法数据（GetData<XDomain>(xid)）
		/// </summary>
		/// <param name="id">玩法ID</param>
		/// <typeparam name="T">玩法类型</typeparam>
		public T GetData<T>(int id) where T : ZoneGameplayDomain
		{
			// An unknown id gives null, and so does a stored domain of another type, because `as`
			// yields null on a type mismatch.
			if (Datas.TryGetValue(id, out var value))
			{
				return value as T;
			}

			return default;
		}

		/// <summary>
		/// 动态加载数据
		/// </summary>
		/// <param name="id"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public async ETTask LoadDataAsync<T>(int id) where T : ZoneGameplayDomain, new()
		{
			// The dictionary reference is taken before the await, so the add goes to the map that
			// existed when the call began.
			var domians = Datas;
			var k = id;
			var v = await GameplayDomain.Create<T>(id);
			// Add throws if the id was loaded meanwhile, so a second load of the same id fails
			// instead of replacing the first.
			domians.Add(k, v);
		}

		/// <summary>
		/// 销毁回收
		/// </summary>
		protected override void OnDisposed()
		{
			// Here the base disposal runs before the scanner is released, and the Handlers and
			// Datas maps are left as they are.
			base.OnDisposed();
			Scanner?.Dispose();
			Scanner = null;
		}
	}
}/// namespace ETModel
