using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// The part of an account's User document the repair commands filter, project and read: its
    /// id (the account) and the role it points at. An unset field stays out of the JSON.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class PartialJsonRequest
    {
        [BsonIgnoreIfNull]
        public string Id { get; set; }

        [BsonIgnoreIfNull]
        public string RoleId { get; set; }
    }
}
