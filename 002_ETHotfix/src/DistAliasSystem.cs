/*
 * Keeps a map from dist id to DistAlias in DistAliasComponent.DistAlias and spreads changes across
 * processes. The Async methods validate input, update the map, write to the Admin Mongo database
 * and then post the change to all Dist and Gate servers. The plain Add, Del and Clear methods
 * change only the local map, and on Gate processes they also broadcast the change to players. The
 * map is filled either by Init, which reads Mongo directly, or by SyncRemote, which asks the
 * Manager app type for the list served by CMD_A2M_LOAD_DIST_ALIAS.
 */
using System;
using System.Collections.Generic;
using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
	public static class DistAliasSystem
	{
		public static async ETTask Init(this DistAliasComponent self)
		{
			var list = await Mongo.Admin.FindManyAsync<DistAlias>(Mongo.Filter<DistAlias>().Empty, null, null, 500, 0); 
			if (list != null && list.Count > 0)
			{
				foreach (var alias in list)
				{
					self.DistAlias[alias.Id] = alias;
				}
			}
		}

		/// <summary>
		/// Rejects an empty alias and any name already used by any dist, including the dist being
		/// renamed. So sending the same name again for the same dist fails with ERR_DistAliasFail2.
		/// </summary>
		public static async ETTask<DData> AddDistAliasAsync(this DistAliasComponent self, int distId, string alias)
		{
			if (string.IsNullOrEmpty(alias))
			{
				return AdminResult.Error(ErrorCode.ERR_DistAliasFail1);
			}

			foreach (var item in self.DistAlias.Values)
			{
				if (alias == item.Name)
				{
					return AdminResult.Error(ErrorCode.ERR_DistAliasFail2);
				}
			}

			var dist = new DistAlias { Id = distId, Name = alias };
			// The map is updated before the Mongo write. If Mongo fails, the method returns
			// ERR_MongoError with the exception text before any server is notified.
			self.DistAlias[distId] = dist;
			
			try
			{
				await Mongo.Admin.ReplaceAsync<DistAlias>(v => v.Id == distId, dist, true);
			}
			catch (Exception ex)
			{
				return AdminResult.Error(ErrorCode.ERR_MongoError, ex.Message);
			}
			
			ManagerServerConfig servers = App.Config.ManagerServer;
			var request = new DData(AdminParam.Value, dist);
			await WebAdminApi.Post(servers.GetServers(AppType.Dist), AdminOper.AddDistAlias, request);
			await WebAdminApi.Post(App.Config.ManagerServer.GetServers(AppType.Gate), AdminOper.AddDistAlias, request);
			return AdminResult.Success();
		}

		public static async ETTask<DData> DelDistAliasAsync(this DistAliasComponent self, int distId)
		{
			// Removal happens first. A Mongo failure is remembered rather than returned, so when
			// an entry existed the Dist and Gate servers are still notified, and the error result
			// is returned afterwards. Deleting an unknown id notifies nobody and succeeds unless
			// Mongo fails.
			self.DistAlias.Remove(distId, out var removed);
			DData result = null;
			try
			{
				await Mongo.Admin.DeleteAsync<DistAlias>(v => v.Id == distId);
			}
			catch (Exception ex)
			{
				result = AdminResult.Error(ErrorCode.ERR_MongoError, ex.Message);
			}

			if (removed != null)
			{
				ManagerServerConfig servers = App.Config.ManagerServer;
				var request = new DData(AdminParam.Value, distId);
				await WebAdminApi.Post(servers.GetServers(AppType.Dist), AdminOper.DelDistAlias, request);
				await WebAdminApi.Post(App.Config.ManagerServer.GetServers(AppType.Gate), AdminOper.DelDistAlias, request);
			}
			
			return result ?? AdminResult.Success();
		}

		public static async ETTask<DData> ClearDistAliasAsync(this DistAliasComponent self)
		{
			// Unlike delete, a Mongo failure here returns at once, so no server is told to clear.
			self.DistAlias.Clear();
			
			try
			{
				await Mongo.Admin.DeleteManyAsync<DistAlias>(Mongo.Filter<DistAlias>().Empty);
			}
			catch (Exception ex)
			{
				return AdminResult.Error(ErrorCode.ERR_MongoError, ex.Message);
			}

			ManagerServerConfig servers = App.Config.ManagerServer;
			await WebAdminApi.Post(servers.GetServers(AppType.Dist), AdminOper.ClearDistAlias, new DData());
			await WebAdminApi.Post(App.Config.ManagerServer.GetServers(AppType.Gate), AdminOper.ClearDistAlias, new DData());
			return AdminResult.Success();
		}
		
		public static async ETTask<DData> CMD_A2M_LOAD_DIST_ALIAS(this DistAliasComponent self, DData args)
		{
			// Replies with every alias under DDataIndex.P1, the index SyncRemote reads back.
			return new DData(DDataIndex.P1, self.DistAlias.Values);
		}

		public static void AddDistAlias(this DistAliasComponent self, DistAlias alias)
		{
			self.DistAlias[alias.Id] = alias;
			if (App.AppType.Is(AppType.Gate))
			{
				SingleComponent<PlayerComponent>.Instance.Broadcast(OpCode.ADMIN_ADD_DIST_ALIAS, new DData("id", alias.Id, "name", alias.Name));
			}
		}

		public static void DelDistAlias(this DistAliasComponent self, int distId)
		{
			self.DistAlias.Remove(distId);
			if (App.AppType.Is(AppType.Gate))
			{
				SingleComponent<PlayerComponent>.Instance.Broadcast(OpCode.ADMIN_DEL_DIST_ALIAS, new DData("id", distId));
			}
		}
		
		public static void ClearDistAlias(this DistAliasComponent self)
		{
			self.DistAlias.Clear();
			if (App.AppType.Is(AppType.Gate))
			{
				SingleComponent<PlayerComponent>.Instance.Broadcast(OpCode.ADMIN_CLEAR_DIST_ALIAS, new DData());
			}
		}
		
		public static List<DData> GetDistAliasList(this DistAliasComponent self)
		{
			List<DData> list = new List<DData>(self.DistAlias.Count);
			foreach (var alias in self.DistAlias.Values)
			{
				list.Add(new DData("id", alias.Id, "name", alias.Name));
			}
			
			return list;
		}

		public static void LoadDistAlias(this DistAliasComponent self, Role role)
		{
			// Flattens the aliases into an id-to-name dictionary for the client message.
			Dictionary<int,string> alias = new Dictionary<int, string>();
			foreach (var dist in self.DistAlias.Values)
			{
				alias[dist.Id] = dist.Name;
			}
			role.SendMessage(OpCode.ADMIN_LOAD_DIST_ALIAS, new DData("alias", alias));
		}

		public static async ETTask SyncRemote(this DistAliasComponent self)
		{
			Log.Event("开始同步CMD_A2M_LOAD_DIST_ALIAS指令");
			DData ret;
			// Retries once a second with no limit until the Manager answers with a success code.
			while (true)
			{
				ret = await InnerCommand.Send(AppType.Manager, OpCode.CMD_A2M_LOAD_DIST_ALIAS, DData.Empty);
				if (ErrType.IsSuccess(ret))
				{
					break;
				}
				Log.EventRed("同步CMD_A2M_LOAD_DIST_ALIAS指令失败，重试中。。。");
				await TimerComponent.Instance.WaitAsync(1000);
			}

			var aliases = ret.QueryList<DistAlias>(DDataIndex.P1);
			if (aliases != null)
			{
				// Received entries are merged into the map by id; entries missing from the reply
				// are kept.
				foreach (var item in aliases)
				{
					self.DistAlias[item.Id] = item;
				}
			}
			Log.Event("完成同步CMD_A2M_LOAD_DIST_ALIAS指令");
		}
	}
}
