/*
 * Handles a DB batch insert request: turns the request's serialized documents into BSON documents
 * and inserts them into the requested database and collection.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    [MessageHandler(AppType.DB)]
    public class DBInsertManyRequestHandler: AMRpcHandler<DBInsertManyRequest,DBInsertManyResponse>
    {
        protected override async ETTask Run(Session session, DBInsertManyRequest request, DBInsertManyResponse response, Action reply)
        {
            var documents = MongoList<BsonDocument>.FromBson(request.Documents);
            await Mongo.Client.InsertManyAsync(request.Database, documents, request.Collection);

            // Reply is sent only after the insert has completed, so a client seeing the response
            // knows the documents were written.
            reply();
        }
    }
}
