using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// Another name of a dist (kept in the admin database so merged servers keep telling their
    /// dists apart).
    /// </summary>
    [BsonIgnoreExtraElements]
    [JsonBinary(100)]
    public class DistAlias : AJsonBinary<DistAlias>
    {
        [BsonId]
        public int Id { get; set; }

        public string Name { get; set; }

        public override void Serialize(BufferWriter writer)
        {
            writer.WriteVarLenInt32(this.Id);
            writer.WriteString(this.Name);
        }

        public override void Deserialize(BufferReader reader)
        {
            this.Id = reader.ReadVarLenInt32();
            this.Name = reader.ReadString();
        }
    }
}
