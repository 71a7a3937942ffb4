/*
 * Answers an update-many request with DBComponentSystem.UpdateManyAsync, passing filter JSON,
 * update JSON, IsUpsert and collection, and replies with the long result.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBUpdateManyRequestHandler : AMRpcHandler<DBUpdateManyRequest, DBUpdateManyResponse>
	{
		protected override async ETTask Run(Session session, DBUpdateManyRequest request, DBUpdateManyResponse response, Action reply)
		{
			response.Result = await DBComponentSystem.UpdateManyAsync<BsonDocument>(Mongo.Client, request.Database, request.FilterJson, request.UpdateJson, request.IsUpsert,request.Collection);
			reply();
		}
	}
}
