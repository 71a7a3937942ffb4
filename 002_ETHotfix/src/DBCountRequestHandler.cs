/*
 * Answers a count request by awaiting DBComponentSystem.CountAsync with Mongo.Client and the
 * request's database, filter JSON and collection, then replying with the long result.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBCountRequestHandler : AMRpcHandler<DBCountRequest, DBCountResponse>
	{
		protected override async ETTask Run(Session session, DBCountRequest request, DBCountResponse response, Action reply)
		{
			response.Result = await DBComponentSystem.CountAsync<BsonDocument>(Mongo.Client, request.Database, request.FilterJson,request.Collection);
			reply();
		}
	}
}
