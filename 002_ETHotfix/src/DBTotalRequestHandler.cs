/*
 * Replies with DBComponentSystem.TotalAsync for the requested database and collection; no filter
 * is involved.
 */
using System;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.DB)]
	public class DBTotalRequestHandler : AMRpcHandler<DBTotalRequest, DBTotalResponse>
	{
		protected override async ETTask Run(Session session, DBTotalRequest request, DBTotalResponse response, Action reply)
		{
			response.Result = await DBComponentSystem.TotalAsync<BsonDocument>(Mongo.Client, request.Database,request.Collection);
			reply();
		}
	}
}
