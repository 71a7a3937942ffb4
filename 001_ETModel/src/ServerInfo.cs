using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// A server's document in the account data: besides its id, one counter field per role id
    /// (the next role iid), which RepairRoleAccountToUser reads from the raw document.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ServerInfo
    {
        public long Id { get; set; }
    }
}
