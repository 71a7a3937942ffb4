/*
 * Defines the request and response messages for the DB server's MongoDB operations: insert one or
 * many, delete, update and replace by filter, find one or many, count by filter and count all.
 * Each request carries an odd message id and its response the next even one, from 1301 and 1302 up
 * to 1321 and 1322, so the eleven operations form eleven numbered pairs. Every response carries
 * Error and Message beside any result.
 */
namespace ETModel
{
    /// <summary>
    /// Requests to the DB server: the database and collection, and the filter, update, sort and
    /// projection as JSON; documents travel as BSON bytes. Responses carry the count of documents
    /// matched or changed (Result) or the documents found.
    /// </summary>
    [Message(1301)]
    public class DBInsertRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        /// <summary>
        /// One request inserts a single document; DBInsertManyRequest carries several in one array.
        /// </summary>
        public byte[] Document { get; set; }
    }

    /// <summary>
    /// The insert's answer carries nothing beyond Error and Message, with no count of documents.
    /// </summary>
    [Message(1302)]
    public class DBInsertResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }
    }

    [Message(1303)]
    public class DBInsertManyRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        /// <summary>
        /// Every document of the batch travels in this one byte array rather than one array per
        /// document.
        /// </summary>
        public byte[] Documents { get; set; }
    }

    [Message(1304)]
    public class DBInsertManyResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }
    }

    [Message(1305)]
    public class DBDeleteRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        public string FilterJson { get; set; }
    }

    [Message(1306)]
    public class DBDeleteResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public long Result { get; set; }
    }

    /// <summary>
    /// It has the same fields as DBDeleteRequest, so only the message id, 1307 instead of 1305,
    /// tells the two apart.
    /// </summary>
    [Message(1307)]
    public class DBDeleteManyRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        public string FilterJson { get; set; }
    }

    [Message(1308)]
    public class DBDeleteManyResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public long Result { get; set; }
    }

    [Message(1309)]
    public class DBUpdateRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        public string FilterJson { get; set; }

        /// <summary>
        /// UpdateJson is applied to the matched document, unlike DBReplaceRequest, which sends a
        /// whole new document instead.
        /// </summary>
        public string UpdateJson { get; set; }

        /// <summary>
        /// With IsUpsert true and no document matching FilterJson, MongoDB inserts a new one built
        /// from the filter and the update.
        /// </summary>
        public bool IsUpsert { get; set; }
    }

    [Message(1310)]
    public class DBUpdateResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public long Result { get; set; }
    }

    /// <summary>
    /// It has the same fields as DBUpdateRequest; only the message id, 1311 instead of 1309, tells
    /// the two apart.
    /// </summary>
    [Message(1311)]
    public class DBUpdateManyRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        public string FilterJson { get; set; }

        public string UpdateJson { get; set; }

        public bool IsUpsert { get; set; }
    }

    [Message(1312)]
    public class DBUpdateManyResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public long Result { get; set; }
    }

    [Message(1313)]
    public class DBReplaceRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        public string FilterJson { get; set; }

        /// <summary>
        /// The replacement document takes the matched document's place whole, so fields absent from
        /// it are gone afterwards.
        /// </summary>
        public byte[] Document { get; set; }

        /// <summary>
        /// With IsUpsert true and no match, Document is inserted as a new document.
        /// </summary>
        public bool IsUpsert { get; set; }
    }

    [Message(1314)]
    public class DBReplaceResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public long Result { get; set; }
    }

    [Message(1315)]
    public class DBFindRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        public string FilterJson { get; set; }

        /// <summary>
        /// SortJson decides which document comes back when several match the filter, as the
        /// response holds a single Document.
        /// </summary>
        public string SortJson { get; set; }

        public string ProjectJson { get; set; }
    }

    [Message(1316)]
    public class DBFindResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public byte[] Document { get; set; }
    }

    [Message(1317)]
    public class DBFindManyRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        public string FilterJson { get; set; }

        public string SortJson { get; set; }

        public string ProjectJson { get; set; }

        /// <summary>
        /// Skip documents are passed over in SortJson order before at most Limit are returned; Skip
        /// 20 with Limit 10 gives the third page of ten.
        /// </summary>
        public int Limit { get; set; }

        public int Skip { get; set; }
    }

    [Message(1318)]
    public class DBFindManyResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// All found documents come back together in this one byte array.
        /// </summary>
        public byte[] Documents { get; set; }
    }

    [Message(1319)]
    public class DBCountRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }

        /// <summary>
        /// Only documents matching FilterJson are counted; the count comes back in Result.
        /// </summary>
        public string FilterJson { get; set; }
    }

    [Message(1320)]
    public class DBCountResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public long Result { get; set; }
    }

    /// <summary>
    /// Unlike DBCountRequest it carries no filter, only the database and collection to count.
    /// </summary>
    [Message(1321)]
    public class DBTotalRequest : IRequest
    {
        public int RpcId { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }
    }

    [Message(1322)]
    public class DBTotalResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public long Result { get; set; }
    }
}
