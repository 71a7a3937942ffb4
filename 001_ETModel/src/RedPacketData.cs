namespace ETModel
{
	/// <summary>
	/// 红包: one red packet, under its guid: who sent it from which dist, for which theme, its config
	/// (RedPacketConfig), greeting, range (2 friends, 3 legion, ...) and random group, and who took which
	/// share (PlayerData: player guid, share index). The field keys are guessed.
	/// </summary>
	public class RedPacketData : DEntity
	{
		public RedPacketData(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		public string Guid => m_Index;

		public string PlayerGuid { get { return GetString("p1"); } set { SetString("p1", value); } }

		public string PlayerName { get { return GetString("p2"); } set { SetString("p2", value); } }

		public int Dist { get { return GetInt("p3"); } set { SetInt("p3", value); } }

		public int ThemeId { get { return GetInt("p4"); } set { SetInt("p4", value); } }

		public int PacketId { get { return GetInt("p5"); } set { SetInt("p5", value); } }

		public int StrId { get { return GetInt("p6"); } set { SetInt("p6", value); } }

		public int RangeId { get { return GetInt("p7"); } set { SetInt("p7", value); } }

		public int RandomId { get { return GetInt("p8"); } set { SetInt("p8", value); } }

		public int CreateTime { get { return GetInt("p9"); } set { SetInt("p9", value); } }

		public string LegionId { get { return GetString("p10"); } set { SetString("p10", value); } }

		public DData PlayerData { get { return GetData("p11"); } set { SetData("p11", value); } }

		/// <summary>
		/// The whole packet with who took what (the detail sent to a taker), with its guid.
		/// </summary>
		public DData Export()
		{
			DData data = new DData(GetReadOnlyData());
			data.Set("guid", Guid);
			return data;
		}

		/// <summary>
		/// The packet as it is listed and announced: Export without who took what (guessed).
		/// </summary>
		public DData ExportMessage()
		{
			DData data = Export();
			data.Remove("p11");
			return data;
		}
	}
}
