namespace ETModel
{
	/// <summary>
	/// One member's faction rank reward, sent by the area server to the member's game server
	/// (AS2G_AREA_CAMPWAR_FACTION_RANK_REWARD "list"): the faction's rank and the member's post in it.
	/// The type id is guessed (the next after the camp war's others).
	/// </summary>
	[JsonBinary(139)]
	public class CampWarFactionRankRewardData : AJsonBinary<CampWarFactionRankRewardData>
	{
		public string Guid;
		public int Rank;
		public int FactionId;
		public int Post;

		public override void Deserialize(BufferReader reader)
		{
			Guid = reader.ReadString();
			Rank = reader.ReadVarLenInt32();
			FactionId = reader.ReadVarLenInt32();
			Post = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteString(Guid);
			writer.WriteVarLenInt32(Rank);
			writer.WriteVarLenInt32(FactionId);
			writer.WriteVarLenInt32(Post);
		}
	}
}
