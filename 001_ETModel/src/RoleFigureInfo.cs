namespace ETModel
{
	/// <summary>
	/// A role's figure as the lists show it (server, name, icon, frame, title, power). Guid stays on
	/// the server: it is neither written nor read.
	/// </summary>
	[JsonBinary(105)]
	public class RoleFigureInfo : AJsonBinary<RoleFigureInfo>
	{
		public long ActorId;
		public string Guid;
		public int Dist;
		public string Name;
		public int Icon;
		public int Frame;
		public int Title;
		public long Power;

		/// <summary>
		/// The role under its guid; the rest is filled when its figure is resolved.
		/// </summary>
		public static RoleFigureInfo Create(string guid)
		{
			return new RoleFigureInfo { ActorId = guid.UID(), Guid = guid };
		}

		public override void Deserialize(BufferReader reader)
		{
			ActorId = reader.ReadInt64();
			Dist = reader.ReadVarLenInt32();
			Name = reader.ReadString();
			Icon = reader.ReadVarLenInt32();
			Frame = reader.ReadVarLenInt32();
			Title = reader.ReadVarLenInt32();
			Power = reader.ReadVarLenInt64();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteInt64(ActorId);
			writer.WriteVarLenInt32(Dist);
			writer.WriteString(Name);
			writer.WriteVarLenInt32(Icon);
			writer.WriteVarLenInt32(Frame);
			writer.WriteVarLenInt32(Title);
			writer.WriteVarLenInt64(Power);
		}
	}
}
