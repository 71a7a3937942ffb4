/*
 * Answers a delete-many request by running DBComponentSystem.DeleteManyAsync on Mongo.Client with
 * the request's database, filter JSON and collection, and replies with its long result.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBDeleteManyRequestHandler : AMRpcHandler<DBDeleteManyRequest, DBDeleteManyResponse>
	{
		protected override async ETTask Run(Session session, DBDeleteManyRequest request, DBDeleteManyResponse response, Action reply)
		{
			response.Result = await DBComponentSystem.DeleteManyAsync<BsonDocument>(Mongo.Client, request.Database, request.FilterJson, request.Collection);
			reply();
		}
	}
}
