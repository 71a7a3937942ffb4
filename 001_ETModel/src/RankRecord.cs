namespace ETModel
{
    /// <summary>
    /// A ranking entry without the member's figure. Its binary form (the boards' replies to the client)
    /// writes the fields in order; the type id is guessed (the next after the figures').
    /// </summary>
    [JsonBinary(7)]
    public class RankRecord : IRankEntry, Serializer.IBufferFormatter
    {
        public string Guid { get; set; }
        public int Rank { get; set; }
        public long Score { get; set; }
        public long SortValue { get; set; }
        public long Payload { get; set; }

        public virtual void Serialize(BufferWriter writer)
        {
            writer.WriteString(this.Guid);
            writer.WriteVarLenInt32(this.Rank);
            writer.WriteVarLenInt64(this.Score);
            writer.WriteVarLenInt64(this.SortValue);
            writer.WriteVarLenInt64(this.Payload);
        }

        public virtual void Deserialize(BufferReader reader)
        {
            this.Guid = reader.ReadString();
            this.Rank = reader.ReadVarLenInt32();
            this.Score = reader.ReadVarLenInt64();
            this.SortValue = reader.ReadVarLenInt64();
            this.Payload = reader.ReadVarLenInt64();
        }
    }
}
