/*
 * Runs DBComponentSystem.FindManyAsync with the request's filter, sort, projection, limit, skip
 * and collection, then packs the resulting list into BSON with MongoList so it fits in
 * response.Documents before replying.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBFindManyRequestHandler : AMRpcHandler<DBFindManyRequest, DBFindManyResponse>
	{
		protected override async ETTask Run(Session session, DBFindManyRequest request, DBFindManyResponse response, Action reply)
		{
			List<BsonDocument> documents = await DBComponentSystem.FindManyAsync<BsonDocument>(Mongo.Client,
				request.Database, request.FilterJson, request.SortJson, request.ProjectJson, request.Limit,
				request.Skip, request.Collection);
			response.Documents = MongoList<BsonDocument>.ToBson(documents);
			reply();
		}
	}
}
