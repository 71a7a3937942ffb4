/*
 * Manages game-play service proxies for this distribution. Proxies are indexed both by instance Id
 * (Proxys) and by service number (Handlers). Load, run on hot reload, rebuilds types, proxies and
 * the area-train timer, then calls Reload on every proxy. Init repeats the first three steps and
 * then awaits LoadAsync on all proxies. Invoke routes a message by service number to its handler.
 * The timer callback keeps GameWorld's area-train time and level in step with the timer's start
 * time.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class PlayServiceLoadSystem : LoadSystem<PlayServiceComponent>
	{
		public override void Load(PlayServiceComponent self)
		{
			self.Load();
		}
	}

	public static partial class PlayServiceSystem
	{
		public static void Load(this PlayServiceComponent self)
		{
			self.LoadProxyTypes();
			self.LoadServiceProxy();
			self.LoadServiceTimer();
			// There is no loaded-id record here, so every proxy, new or not, gets Reload and none
			// gets LoadAsync.
			self.ReloadServiceProxy();
		}

		private static void LoadProxyTypes(this PlayServiceComponent self)
		{
			self.ProxyTypes.Clear();
			List<Type> types = Game.EventSystem.GetTypes(typeof (PlayServiceProxyAttribute));
			foreach (Type type in types)
			{
				IEnumerable<PlayServiceProxyAttribute> attributes = type.GetCustomAttributes<PlayServiceProxyAttribute>();
				foreach (PlayServiceProxyAttribute attribute in attributes)
				{
					// AreaPlay proxies are collected by AreaPlayServiceComponent instead.
					if (attribute == null || attribute.AppType != AAppType.GamePlay)
					{
						continue;
					}
				
					self.ProxyTypes.Add(attribute.Service, type);
				}
			}
		}

		private static void LoadServiceProxy(this PlayServiceComponent self)
		{
			self.Proxys.Clear();
			// Both maps are cleared together so they always describe the same set of proxies.
			self.Handlers.Clear();
			PlayServiceCategory services = ServerConfigComponent.Instance.Services;
			foreach (int service in services.Services)
			{
				// The entry chosen for each service number depends on App.DistId.
				var config = services.GetGameService(service, App.DistId);
				if (config == null)
				{
					Log.Error($"Dist {App.Name}({App.DistId}) not config play service {service}, please check {nameof(PlayServiceConfig)}");
					continue;
				}
				
				Type type = self.GetProxyType(config.Service);
				if (type == null)
				{
					Log.Error($"Can't find game play service proxy of service type {config.Service}");
					continue;
				}

				var handler = Activator.CreateInstance(type) as APlayServiceProxy;
				handler.Initialize(config);
				self.Proxys.Add(handler.Id, handler);
				// GetHandler and Invoke find this proxy through Handlers by its service number.
				self.Handlers.Add(handler.Service, handler);
			}
		}

		private static void LoadServiceTimer(this PlayServiceComponent self)
		{
			// The previous timer is disposed before replacing; on first call it is null and
			// skipped.
			self.AreaTrainTimer?.Dispose();
			self.AreaTrainTimer = AreaTrainConfig.StartServer(OnAreaTrainTimer);
			// Run once immediately so GameWorld values are set without waiting for the first tick.
			OnAreaTrainTimer(self.AreaTrainTimer);
		}

		static void OnAreaTrainTimer(ChainTimer timer)
		{
			// The level resets only when the start time changes; e.g. repeated calls with the same
			// start time leave AreaTrainLevel alone.
			if (GameWorld.I.Game.AreaTrainTime != timer.StartTime)
			{
				GameWorld.I.Game.AreaTrainTime = timer.StartTime;
				GameWorld.I.Game.AreaTrainLevel = CommonConfig.AreaTrainLevel;
			}
		}

		static void ReloadServiceProxy(this PlayServiceComponent self)
		{
			foreach (IPlayServiceProxy handler in self.Proxys.Values)
			{
				handler.Reload();
			}
		}

		public static Type GetProxyType(this PlayServiceComponent self, int service)
		{
			return self.ProxyTypes.GetValue(service);
		}

		public static IPlayServiceProxy GetProxy(this PlayServiceComponent self, int serviceId)
		{
			if (self.Proxys.TryGetValue(serviceId, out IPlayServiceProxy service))
			{
				return service;
			}

			return null;
		}
		
		/// <summary>
		/// Looks up by service number, while GetProxy looks up by instance Id.
		/// </summary>
		public static IPlayServiceProxy GetHandler(this PlayServiceComponent self, int service)
		{
			if (self.Handlers.TryGetValue(service, out IPlayServiceProxy handler))
			{
				return handler;
			}

			return null;
		}
		
		public static T GetHandler<T>(this PlayServiceComponent self, int service) where T : class, IPlayServiceProxy
		{
			if (self.Handlers.TryGetValue(service, out IPlayServiceProxy handler))
			{
				return handler as T;
			}

			return null;
		}

		public static IPlayService GetService(this PlayServiceComponent self, int serviceId)
		{
			if (self.Services.TryGetValue(serviceId, out IPlayService service))
			{
				return service;
			}

			return null;
		}
		
		public static T GetService<T>(this PlayServiceComponent self, int serviceId) where T : IPlayService
		{
			if (self.Services.TryGetValue(serviceId, out IPlayService service))
			{
				return (T) service;
			}

			return default(T);
		}
		
		public static T GetOrNewService<T>(this PlayServiceComponent self, int serviceId) where T : IPlayService, new()
		{
			if (!self.Services.TryGetValue(serviceId, out IPlayService service))
			{
				var fight = new T { Id = serviceId };
				service = fight;
				self.Services[serviceId] = service;
			}

			return (T) service;
		}
		
		/// <summary>
		/// Init does not call Reload; proxies only get LoadAsync here.
		/// </summary>
		public static async ETTask Init(this PlayServiceComponent self)
		{	
			self.LoadProxyTypes();
			self.LoadServiceProxy();
			self.LoadServiceTimer();
			
			if (self.Proxys.Count > 0)
			{
				using (MultiTask task = MultiTask.Create())
				{
					foreach (IPlayServiceProxy proxy in self.Proxys.Values)
					{
						task.Add(proxy.LoadAsync());
					}

					await task.Run();
				}
			}
		}

		public static async ETTask Unload(this PlayServiceComponent self)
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
		}

		public static async ETTask ResetAsync(this PlayServiceComponent self, int[] services)
		{
			// The timer is restarted whichever services are listed.
			self.LoadServiceTimer();
			using (MultiTask task = MultiTask.Create())
			{
				foreach (IPlayServiceProxy proxy in self.Proxys.Values)
				{
					if (!ListHelper.Contains(services, proxy.Service))
					{
						continue;
					}
					
					task.Add(proxy.ResetAsync());
				}

				await task.Run();
			}
		}

		/// <summary>
		/// Unlike the array overload, this one leaves the area-train timer alone.
		/// </summary>
		public static async ETTask ResetAsync(this PlayServiceComponent self, int service)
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

		public static async ETTask<DData> Invoke(this PlayServiceComponent self, int service, ushort msgId, Role role, DData args)
		{
			IPlayServiceProxy proxy = self.GetHandler(service);
			if (proxy == null)
			{
				// An unknown service number gets this common error response instead of throwing.
				return ResponseUtil.CommonError("Server_Game_Service_Error");
			}

			DData rsp = await proxy.Invoke(msgId, role, args);

			return rsp;
		}
	}
}
