using System.Collections.Generic;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
	/// <summary>
	/// The account index (ServerAccountToRole rows) and the repairs that keep an account's User
	/// pointing at its role.
	/// </summary>
	public static class ConsistencyActionProvider
	{
		public class ServerAccountToRole : ETModel.ServerAccountToRole
		{
		}

		/// <summary>
		/// The index rows of the account: the roles it has, server by server.
		/// </summary>
		public static ETTask<List<ServerAccountToRole>> QueryIndexByRoleAccount(this DBProxyComponent self, string account)
		{
			return self.FindManyAsync<ServerAccountToRole>(Mongo.Common.Database, new BsonDocument(nameof(ServerAccountToRole.Account), account).ToJson());
		}

		/// <summary>
		/// Points the account's User at the role roleId of the server serverId, and the index row of
		/// that server role at the account.
		/// </summary>
		public static async ETTask FixServerAccountToRole(string account, long serverId, int roleId)
		{
			await Mongo.DBProxy.UpdateAsync<User>(Mongo.Common.Database, new BsonDocument("_id", account).ToJson(),
				new BsonDocument("$set", new BsonDocument(nameof(PartialJsonRequest.RoleId), roleId.ToString())).ToJson());
			await DBProxyHelper.QueryAsync(new ServerIndexUpsertRequest
			{
				ServerId = (int) serverId,
				Pair = new ETModel.ServerAccountToRole(account, roleId.ToString())
			});
		}
	}
}
