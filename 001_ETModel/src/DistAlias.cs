using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// Another name of a dist (kept in the admin database so merged servers keep telling their
    /// dists apart).
    /// </summary>
    [BsonIgnoreExtraElements]
    public class DistAlias
    {
        [BsonId]
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
