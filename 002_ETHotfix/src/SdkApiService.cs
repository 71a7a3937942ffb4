/*
 * Base HTTP handler that queries role data from inner servers and shapes each reply with a
 * caller-supplied selector. The account-wide lookup asks the dist server which dists hold roles,
 * groups those dists by login server, queries each login server through one MultiTask and gathers
 * selector results into a list. Single-role lookups go directly to one server, and a failed first
 * reply is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ETModel;

namespace ETHotfix
{
	public abstract class SdkApiService: AHttpHandler
	{
		protected async ETTask<object> QueryRoleListAsync(string account, Func<GameServerConfig, DData, DData> selector)
		{
			IPEndPoint iPEndPoint = ((AServerConfig)App.Config.DistServer).InnerIPPort;
			// Reply keys are dist ids as strings; int.Parse below throws on any non-numeric key.
			ETModel.DData rr = await InnerCommand.Send(iPEndPoint, 3001, new DData(nameof(account), account));
			DData data = rr;
			if (!data.IsSuccess())
			{
				return data;
			}
			if (data.Count == 0)
			{
				return ResponseUtil.CommonError("User_Login_Role_Not_Exist");
			}
			// Dists without a game server config are dropped. For example, keys 1, 2 and 5, where
			// dists 1 and 2 share a login server, give two groups: [1,2] and [5].
			IEnumerable<IGrouping<LoginServerConfig, int>> group = from v in data.Keys.Select((string v) => int.Parse(v))
				where GameServerConfigCategory.Instance.GetDist(v) != null
				group v by ((AServerConfig)GameServerConfigCategory.Instance.GetDist(v)).LoginServer;
			List<DData> datas = new List<DData>(data.Count);
			using (MultiTask task = MultiTask.Create())
			{
				foreach (IGrouping<LoginServerConfig, int> item in group)
				{
					// Every queryAsync call appends to the shared datas list.
					task.Add(queryAsync(item.Key, datas, new DData("list", item, nameof(account), account), selector));
				}
				await task.Run();
			}
			// Reached when no login server replied successfully or no returned dist matched a
			// config.
			if (datas.Count == 0)
			{
				return ResponseUtil.CommonError("Server_Error");
			}
			return datas;
			// Failed replies are skipped, so one failing login server only removes its own dists'
			// roles.
			static async ETTask queryAsync(AServerConfig loginServer, List<DData> datas, DData args, Func<GameServerConfig, DData, DData> selector)
			{
				ETModel.DData rr = await InnerCommand.Send(loginServer.InnerIPPort, 4010, args);
				DData data = rr;
				if (data.IsSuccess())
				{
					foreach (KeyValuePair<string, object> datum in data)
					{
						GameServerConfig dist = GameServerConfigCategory.Instance.GetDist(int.Parse(datum.Key));
						if (dist != null)
						{
							datas.Add(selector(dist, datum.Value as DData));
						}
					}
				}
			}
		}

		protected async ETTask<DData> QueryRoleAsync(string account, int distId, Func<GameServerConfig, DData, DData> selector)
		{
			GameServerConfig config = GameServerConfigCategory.Instance.GetDist(distId);
			// Sends command 3002 to the dist's login server for this account's role in that dist.
			ETModel.DData rr = await InnerCommand.Send(((AServerConfig)config.LoginServer).InnerIPPort, 3002, new DData("dist", distId, nameof(account), account));
			DData data = rr;
			if (!data.IsSuccess())
			{
				return data;
			}
			return selector(config, data);
		}

		protected async ETTask<DData> QueryRoleAsync(string role, Func<GameServerConfig, DData, DData> selector)
		{
			// The target game server's config id is derived from the role string itself.
			GameServerConfig config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(role));
			ETModel.DData rr = await InnerCommand.Send(config.InnerIPPort, 3008, new DData("role", role));
			DData data = rr;
			if (!data.IsSuccess())
			{
				return data;
			}
			return selector(config, data);
		}
	}
}
