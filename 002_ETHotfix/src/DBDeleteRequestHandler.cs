/*
 * Answers a single delete request by running DBComponentSystem.DeleteAsync on Mongo.Client with
 * the request's database, filter JSON and collection, then replies with the long result.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBDeleteRequestHandler : AMRpcHandler<DBDeleteRequest, DBDeleteResponse>
	{
		protected override async ETTask Run(Session session, DBDeleteRequest request, DBDeleteResponse response, Action reply)
		{
			response.Result = await DBComponentSystem.DeleteAsync<BsonDocument>(Mongo.Client, request.Database, request.FilterJson, request.Collection);
			reply();
		}
	}
}
