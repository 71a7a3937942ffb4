/*
 * Answers a single update with DBComponentSystem.UpdateAsync, passing filter JSON, update JSON,
 * IsUpsert and collection, then replies with the long result.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBUpdateRequestHandler : AMRpcHandler<DBUpdateRequest, DBUpdateResponse>
	{
		protected override async ETTask Run(Session session, DBUpdateRequest request, DBUpdateResponse response, Action reply)
		{
			response.Result = await DBComponentSystem.UpdateAsync<BsonDocument>(Mongo.Client, request.Database, request.FilterJson, request.UpdateJson, request.IsUpsert,request.Collection);
			reply();
		}
	}
}
