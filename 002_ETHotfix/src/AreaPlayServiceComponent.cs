/*
 * Builds and drives the area-play service proxies for this app. Load, run on hot reload, does four
 * things in order. It rebuilds the service-number to type map from AreaPlay-tagged types. It
 * recreates one proxy per configured area service. It calls Reload on proxies that were already
 * loaded. Then it loads and starts only the ids missing from LoadedServices. Init loads every
 * proxy the first time and records their ids, Unload unloads them and clears that record, and
 * Ready starts them. LoadedServices is the state that lets a reload tell new instances from old
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class AreaPlayServiceLoadSystem : LoadSystem<AreaPlayServiceComponent>
	{
		public override void Load(AreaPlayServiceComponent self)
		{
			self.Load();
		}
	}

	public static partial class PlayServiceSystem
	{
		public static void Load(this AreaPlayServiceComponent self)
		{
			// The load system calls this synchronously, so the async work is fired with Coroutine
			// and not awaited, and new proxies may still be loading when this returns.
			self.LoadAsync().Coroutine();
		}

		public static async ETTask LoadAsync(this AreaPlayServiceComponent self)
		{
			self.LoadProxyTypes();
			self.LoadServiceProxy();
			// New ids must be taken after Proxys is rebuilt but before LoadedServices changes;
			// e.g. loaded {1,2} with config now {1,2,3} gives [3].
			var newServiceIds = GetNewServiceIds(self);
			// Reload skips the new ids because they get a full LoadAsync and Start in the next
			// step instead.
			self.ReloadServiceProxy(newServiceIds);
			await self.LoadNewServiceProxyAsync(newServiceIds);
		}

		private static void LoadProxyTypes(this AreaPlayServiceComponent self)
		{
			// Cleared first so a reload drops types that are no longer tagged.
			self.ProxyTypes.Clear();
			List<Type> types = Game.EventSystem.GetTypes(typeof (PlayServiceProxyAttribute));
			foreach (Type type in types)
			{
				IEnumerable<PlayServiceProxyAttribute> attributes = type.GetCustomAttributes<PlayServiceProxyAttribute>();
				foreach (PlayServiceProxyAttribute attribute in attributes)
				{
					// GamePlay proxies are collected by PlayServiceComponent instead.
					if (attribute == null || attribute.AppType != AAppType.AreaPlay)
					{
						continue;
					}
				
					self.ProxyTypes.Add(attribute.Service, type);
				}
			}
		}

		private static void LoadServiceProxy(this AreaPlayServiceComponent self)
		{
			// Proxies are rebuilt from scratch, so every reload replaces the proxy objects with
			// fresh instances initialized from config.
			self.Proxys.Clear();
			var services = ServerConfigComponent.Instance.Services.GetAreaServices(App.AppId);
			// A null list leaves Proxys empty, and later steps then do nothing.
			if (services != null)
			{
				foreach (var service in services)
				{
					Type type = self.GetProxyType(service.Service);
					if (type == null)
					{
						// The service is skipped and simply has no proxy.
						Log.Error($"Can't find area play service proxy of service type {service.Service}");
						continue;
					}

					// The tagged type needs a parameterless constructor and must derive from
					// APlayServiceProxy, or ser is null.
					var ser = Activator.CreateInstance(type) as APlayServiceProxy;
					ser.Initialize(service);
					// Keyed by the instance Id set in Initialize, not by service number.
					self.Proxys.Add(ser.Id, ser);
				}
			}
		}

		static void ReloadServiceProxy(this AreaPlayServiceComponent self, List<int> newServiceIds)
		{
			// Ids loaded earlier but absent from the new config are only reported. They get no
			// UnloadAsync and stay in LoadedServices.
			var removedIds = new List<int>();
			foreach (int serviceId in self.LoadedServices)
			{
				if (!self.Proxys.ContainsKey(serviceId))
				{
					removedIds.Add(serviceId);
				}
			}
			if (removedIds.Count > 0)
			{
				// The message says live hot update cannot remove a loaded area service and asks to
				// restore the config or restart.
				Log.Error(
					$"区域玩法服务配置移除了已加载服务实例，AppId:{App.AppId}，服务实例:{string.Join(",", removedIds)}。在线热更不支持移除已加载的区域玩法服务，请恢复配置或重启服务。");
			}
			
			foreach (IPlayServiceProxy handler in self.Proxys.Values)
			{
				if (newServiceIds.Count > 0 && newServiceIds.Contains(handler.Id))
				{
					continue;
				}
				
				handler.Reload();
			}
		}

		public static Type GetProxyType(this AreaPlayServiceComponent self, int service)
		{
			// Callers treat null as no proxy type registered for that service number.
			return self.ProxyTypes.GetValue(service);
		}
		
		public static IPlayServiceProxy GetProxy(this AreaPlayServiceComponent self, int serviceId)
		{
			if (self.Proxys.TryGetValue(serviceId, out IPlayServiceProxy service))
			{
				return service;
			}

			return null;
		}
		
		/// <summary>
		/// Returns null both when the id is absent and when the proxy is not a T.
		/// </summary>
		public static T GetProxy<T>(this AreaPlayServiceComponent self, int serviceId) where T : class, IPlayServiceProxy
		{
			if (self.Proxys.TryGetValue(serviceId, out IPlayServiceProxy service))
			{
				return service as T;
			}

			return null;
		}

		public static IPlayService GetService(this AreaPlayServiceComponent self, int serviceId)
		{
			if (self.Services.TryGetValue(serviceId, out IPlayService service))
			{
				return service;
			}

			return null;
		}
		
		public static T GetService<T>(this AreaPlayServiceComponent self, int serviceId) where T : IPlayService
		{
			if (self.Services.TryGetValue(serviceId, out IPlayService service))
			{
				// A hard cast: a stored service of another type throws instead of returning
				// default.
				return (T) service;
			}

			return default(T);
		}
		
		/// <summary>
		/// Created lazily and cached, so later calls with the same id return the same instance.
		/// </summary>
		public static T GetOrNewService<T>(this AreaPlayServiceComponent self, int serviceId) where T : IPlayService, new()
		{
			if (!self.Services.TryGetValue(serviceId, out IPlayService service))
			{
				var fight = new T { Id = serviceId };
				service = fight;
				self.Services[serviceId] = service;
			}

			return (T) service;
		}

		public static async ETTask Init(this AreaPlayServiceComponent self)
		{	
			self.LoadProxyTypes();
			self.LoadServiceProxy();
			if (self.Proxys.Count > 0)
			{
				using (MultiTask task = MultiTask.Create())
				{
					foreach (IPlayServiceProxy proxy in self.Proxys.Values)
					{
						task.Add(proxy.LoadAsync());
					}

					// Ids go into LoadedServices only after task.Run returns.
					await task.Run();
				}
				
				foreach (IPlayServiceProxy proxy in self.Proxys.Values)
				{
					self.LoadedServices.Add(proxy.Id);
				}
			}
		}

		public static async ETTask Unload(this AreaPlayServiceComponent self)
		{
			if (self.Proxys.Count > 0)
			{
				using (MultiTask task = MultiTask.Create())
				{
					foreach (IPlayServiceProxy proxy in self.Proxys.Values)
					{
						task.Add(proxy.UnloadAsync());
					}

					await task.Run();
				}
			}

			// Cleared even when there are no proxies, so a later Load treats every configured
			// proxy as new.
			self.LoadedServices.Clear();
		}

		/// <summary>
		/// Starts every proxy, unlike LoadNewServiceProxyAsync, which starts only new ones.
		/// </summary>
		public static void Ready(this AreaPlayServiceComponent self)
		{
			if (self.Proxys.Count > 0)
			{
				foreach (IPlayServiceProxy service in self.Proxys.Values)
				{
					service.Start();
				}
			}
		}

		static List<int> GetNewServiceIds(this AreaPlayServiceComponent self)
		{
			var serviceIds = new List<int>();
			foreach (IPlayServiceProxy proxy in self.Proxys.Values)
			{
				if (self.LoadedServices.Contains(proxy.Id))
				{
					continue;
				}
				serviceIds.Add(proxy.Id);
			}
			return serviceIds;
		}

		static async ETTask LoadNewServiceProxyAsync(this AreaPlayServiceComponent self, List<int> serviceIds)
		{
			// Empty list returns without creating a MultiTask.
			if (serviceIds.Count <= 0)
			{
				return;
			}
			using (MultiTask task = MultiTask.Create())
			{
				foreach (int serviceId in serviceIds)
				{
					// Ids come from GetNewServiceIds over the current Proxys, so the indexer finds
					// each one.
					IPlayServiceProxy proxy = self.Proxys[serviceId];
					task.Add(proxy.LoadAsync());
				}

				await task.Run();
			}

			// Recorded as loaded before any is started.
			foreach (int serviceId in serviceIds)
			{
				self.LoadedServices.Add(serviceId);
			}
			
			foreach (int serviceId in serviceIds)
			{
				if (self.Proxys.TryGetValue(serviceId, out IPlayServiceProxy proxy))
				{
					proxy.Start();
				}
			}
		}

		public static async ETTask ResetAsync(this AreaPlayServiceComponent self, int[] services)
		{
			using (MultiTask task = MultiTask.Create())
			{
				foreach (IPlayServiceProxy proxy in self.Proxys.Values)
				{
					// Matches on service number, not Id, so every instance of a listed service is
					// reset together.
					if (!ListHelper.Contains(services, proxy.Service))
					{
						continue;
					}
					
					task.Add(proxy.ResetAsync());
				}

				await task.Run();
			}
		}

		public static async ETTask ResetAsync(this AreaPlayServiceComponent self, int service)
		{
			using (MultiTask task = MultiTask.Create())
			{
				foreach (IPlayServiceProxy proxy in self.Proxys.Values)
				{
					if (proxy.Service != service)
					{
						continue;
					}

					task.Add(proxy.ResetAsync());
				}

				await task.Run();
			}
		}
	}
}
