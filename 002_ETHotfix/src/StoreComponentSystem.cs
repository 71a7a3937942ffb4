/*
 * Registers every AStore subtype by its Name on awake and on reload, and forwards payment fields
 * to Security.MakeChecksum to sign them.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class StoreComponentAwakeSystem : AwakeSystem<StoreComponent>
	{
		public override void Awake(StoreComponent self)
		{
			StoreComponentSystem.Awake(self);
		}
	}

	[ObjectSystem]
	public class StoreComponentLoadSystem : LoadSystem<StoreComponent>
	{
		public override void Load(StoreComponent self)
		{
			StoreComponentSystem.Load(self);
		}
	}

	public static class StoreComponentSystem
	{
		public static void Awake(this StoreComponent self)
		{
			self.Load();
		}

		public static void Load(this StoreComponent self)
		{
			// Clearing first lets a reload rebuild the table. Each subtype needs a parameterless
			// constructor, and two stores with the same Name make Add throw.
			self.Stores.Clear();
			List<Type> types = Game.EventSystem.GetSubclass(typeof(AStore));
			foreach (Type type in types)
			{
				AStore handler = Activator.CreateInstance(type) as AStore;
				self.Stores.Add(handler.Name, handler);
			}
		}

		/// <summary>
		/// 做校验签名
		/// </summary>
		public static string MakeChecksum(this StoreComponent self, string guid, string billNo, string orderId, string payMode, string currency, int pay)
		{
			return Security.MakeChecksum(guid, billNo, orderId, payMode, currency, pay, "security");
		}
	}
}
