/*
 * Looks up one document with DBComponentSystem.FindAsync using the request's filter, sort,
 * projection and collection, encodes it with MongoValue into response.Document, and then replies.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBFindRequestHandler : AMRpcHandler<DBFindRequest, DBFindResponse>
	{
		protected override async ETTask Run(Session session, DBFindRequest request, DBFindResponse response, Action reply)
		{
			BsonDocument document = await DBComponentSystem.FindAsync<BsonDocument>(Mongo.Client, request.Database, request.FilterJson, request.SortJson, request.ProjectJson, request.Collection);
			response.Document = MongoValue<BsonDocument>.ToBson(document);
			reply();
		}
	}
}
