namespace ETModel
{
    /// <summary>
    /// A ranking entry with the member's figure (name, icon, frame, title, power, dist, ...). Its binary
    /// form is the record's, then the figure's fields in order; the type id is guessed.
    /// </summary>
    [JsonBinary(8)]
    public class RankMember : RankRecord
    {
        /// <summary>
        /// The entry of a board nobody is on.
        /// </summary>
        public static readonly RankMember Null = new RankMember();

        public string Name { get; set; }
        public int Icon { get; set; }
        public long Frame { get; set; }
        public long Title { get; set; }
        public long Power { get; set; }
        public int Dist { get; set; }

        /// <summary>
        /// More figure values a board shows with the entry.
        /// </summary>
        public int[] Payloads { get; set; }

        /// <summary>
        /// The level of a legion's entry (legion boards).
        /// </summary>
        public int LegionLevel { get; set; }

        public override void Serialize(BufferWriter writer)
        {
            base.Serialize(writer);
            writer.WriteString(this.Name);
            writer.WriteVarLenInt32(this.Icon);
            writer.WriteVarLenInt64(this.Frame);
            writer.WriteVarLenInt64(this.Title);
            writer.WriteVarLenInt64(this.Power);
            writer.WriteVarLenInt32(this.Dist);
            writer.WriteVarLenInt32(this.Payloads?.Length ?? -1);
            foreach (int payload in this.Payloads ?? System.Array.Empty<int>())
            {
                writer.WriteVarLenInt32(payload);
            }
            writer.WriteVarLenInt32(this.LegionLevel);
        }

        public override void Deserialize(BufferReader reader)
        {
            base.Deserialize(reader);
            this.Name = reader.ReadString();
            this.Icon = reader.ReadVarLenInt32();
            this.Frame = reader.ReadVarLenInt64();
            this.Title = reader.ReadVarLenInt64();
            this.Power = reader.ReadVarLenInt64();
            this.Dist = reader.ReadVarLenInt32();
            int count = reader.ReadVarLenInt32();
            this.Payloads = count < 0 ? null : new int[count];
            for (int i = 0; i < count; i++)
            {
                this.Payloads[i] = reader.ReadVarLenInt32();
            }
            this.LegionLevel = reader.ReadVarLenInt32();
        }
    }
}
