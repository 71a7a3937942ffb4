using System.Collections.Generic;
using MongoDB.Bson;

namespace ETModel
{
    /// <summary>
    /// DB requests the admin's repair commands build (DBProxyHelper runs them over the DB server's
    /// find, update and replace messages): a batch of requests, one answer each in order.
    /// </summary>
    public class DBQueryRequest
    {
        public List<IRequest> Requests { get; set; }
    }

    /// <summary>
    /// The documents of a collection that match Filter (JSON), cut to Projection (JSON); each one
    /// comes back as JSON in JsonList.
    /// </summary>
    public class DBQueryJsonRequest : IRequest
    {
        public int RpcId { get; set; }

        public string CollectionName { get; set; }

        public string Filter { get; set; }

        public string Projection { get; set; }
    }

    public class DBQueryJsonResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public List<string> JsonList { get; set; }
    }

    /// <summary>
    /// The document of a collection whose _id is Id.
    /// </summary>
    public class DBQueryByIdRequest : IRequest
    {
        public int RpcId { get; set; }

        public string CollectionName { get; set; }

        public BsonValue Id { get; set; }
    }

    /// <summary>
    /// Adds Amount to the field FieldName of the document whose _id is Id (creating the document
    /// only with AutoCreate) and answers the document after the addition.
    /// </summary>
    public class DBIncreaseByIdRequest : IRequest
    {
        public int RpcId { get; set; }

        public string CollectionName { get; set; }

        public BsonValue Id { get; set; }

        public string FieldName { get; set; }

        public long Amount { get; set; }

        public bool AutoCreate { get; set; }
    }

    /// <summary>
    /// One document answered (null when none matched).
    /// </summary>
    public class DBResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public BsonDocument Document { get; set; }
    }

    public class DBIncreaseByIdResponse : DBResponse
    {
        public string FieldName { get; set; }
    }

    /// <summary>
    /// Sets, in the account index, the role the account has on the server ServerId (Pair).
    /// </summary>
    public class ServerIndexUpsertRequest : IRequest
    {
        public int RpcId { get; set; }

        public int ServerId { get; set; }

        public ServerAccountToRole Pair { get; set; }
    }
}
