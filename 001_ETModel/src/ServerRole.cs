using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// An account's role record in the account data (by account): the iid its role got.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ServerRole
    {
        public string Id { get; set; }

        public long RoleNIid { get; set; }
    }
}
