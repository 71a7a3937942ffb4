/*
 * Handles a DB single insert request by deserializing one BSON document from the request and
 * inserting it into the requested database and collection.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    [MessageHandler(AppType.DB)]
    public class DBInsertRequestHandler: AMRpcHandler<DBInsertRequest,DBInsertResponse>
    {
        protected override async ETTask Run(Session session, DBInsertRequest request, DBInsertResponse response, Action reply)
        {
            var document = MongoValue<BsonDocument>.FromBson(request.Document);
            await Mongo.Client.InsertAsync(request.Database, document, request.Collection);
            
            // Replying after the awaited insert means the response confirms the write; an
            // exception from the insert skips this line.
            reply();
        }
    }
}
