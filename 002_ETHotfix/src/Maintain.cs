using ETModel;
using MongoDB.Bson;

namespace ETHotfix.Maintain
{
	/// <summary>
	/// Upkeep of the account index.
	/// </summary>
	public static class Maintain
	{
		/// <summary>
		/// Brings the index row of a server role (its id: the server id followed by the role id)
		/// to the login server, which binds the row's account to the role on that dist as a game
		/// server's account bind does.
		/// </summary>
		public static async ETTask UpdateServerIndex(long serverRoleId)
		{
			ServerAccountToRole row = await Mongo.DBProxy.FindAsync<ServerAccountToRole>(Mongo.Common.Database, new BsonDocument("_id", serverRoleId).ToJson());
			if (row == null)
			{
				Log.Warning($"server index {serverRoleId} not found");
				return;
			}

			DData result = await InnerCommand.Send(AppType.Login, IMSGID.CMD_G2L_BIND_ROLE, new DData("account", row.Account, "role", row.RoleId, "dist", row.ServerId));
			if (!ErrType.IsSuccess(result))
			{
				Log.Warning($"server index {serverRoleId} bind {row.Account} failed: {ErrType.GetErrorDesc(result)}");
			}
		}
	}
}
