/*
 * Decodes the request's BSON document into a BsonDocument, replaces the match for the filter JSON
 * through DBComponentSystem.ReplaceAsync honouring IsUpsert, and replies with the long result.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBReplaceRequestHandler : AMRpcHandler<DBReplaceRequest, DBReplaceResponse>
	{
		protected override async ETTask Run(Session session, DBReplaceRequest request, DBReplaceResponse response, Action reply)
		{
			BsonDocument bsonDocument = MongoValue<BsonDocument>.FromBson(request.Document);
			response.Result = await DBComponentSystem.ReplaceAsync(Mongo.Client, request.Database, request.FilterJson, bsonDocument, request.IsUpsert,request.Collection);
			reply();
		}
	}
}
