namespace ETModel
{
    /// <summary>
    /// A legion member as a legion's view lists it: the member's figure, post and times. Its binary
    /// form is its fields in order (the view's answer carries a list of them); the type id is guessed.
    /// </summary>
    [JsonBinary(147)]
    public class LegionMemberFigure : AJsonBinary<LegionMemberFigure>
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public int Icon { get; set; }
        public long Frame { get; set; }
        public long Title { get; set; }
        public long Power { get; set; }
        public int Dist { get; set; }
        public int Post { get; set; }
        public long JoinTime { get; set; }

        /// <summary>
        /// Seconds since the member went offline; 0 while online.
        /// </summary>
        public long OfflineTime { get; set; }

        public override void Serialize(BufferWriter writer)
        {
            writer.WriteString(this.Guid);
            writer.WriteString(this.Name);
            writer.WriteVarLenInt32(this.Level);
            writer.WriteVarLenInt32(this.Icon);
            writer.WriteVarLenInt64(this.Frame);
            writer.WriteVarLenInt64(this.Title);
            writer.WriteVarLenInt64(this.Power);
            writer.WriteVarLenInt32(this.Dist);
            writer.WriteVarLenInt32(this.Post);
            writer.WriteVarLenInt64(this.JoinTime);
            writer.WriteVarLenInt64(this.OfflineTime);
        }

        public override void Deserialize(BufferReader reader)
        {
            this.Guid = reader.ReadString();
            this.Name = reader.ReadString();
            this.Level = reader.ReadVarLenInt32();
            this.Icon = reader.ReadVarLenInt32();
            this.Frame = reader.ReadVarLenInt64();
            this.Title = reader.ReadVarLenInt64();
            this.Power = reader.ReadVarLenInt64();
            this.Dist = reader.ReadVarLenInt32();
            this.Post = reader.ReadVarLenInt32();
            this.JoinTime = reader.ReadVarLenInt64();
            this.OfflineTime = reader.ReadVarLenInt64();
        }
    }
}
