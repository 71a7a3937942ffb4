namespace ETModel
{
	/// <summary>
	/// A role's model (its icon) and name, filled from the role's figure. Guid stays on the server:
	/// it is neither written nor read.
	/// </summary>
	[JsonBinary(104)]
	public class RoleModelInfo : AJsonBinary<RoleModelInfo>
	{
		public long ActorId;
		public string Guid;
		public string Name;
		public int Model;

		public override void Deserialize(BufferReader reader)
		{
			ActorId = reader.ReadInt64();
			Name = reader.ReadString();
			Model = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteInt64(ActorId);
			writer.WriteString(Name);
			writer.WriteVarLenInt32(Model);
		}
	}
}
