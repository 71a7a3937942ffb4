namespace ETModel
{
	/// <summary>
	/// The data of the 红包 (red packets) of the zone, kept in the zone's redis under its name (guessed): the
	/// packets by guid, as the game server's (RedPacket).
	/// </summary>
	public class ZoneRedPacket : ZoneGameplayDomain
	{
		public RedPacketDatas PacketDatas { get; private set; }

		public ZoneRedPacket()
			: base("ZoneRedPacket") { }

		protected override void Import(DData data)
		{
			PacketDatas = AddDContainer(new RedPacketDatas(this, data));
		}

		/// <summary>
		/// Folds in the packets of another zone's data (a zone merge); a packet already held stays.
		/// </summary>
		public void Refresh(DData data)
		{
			DData packets = data.QueryData(PacketDatas.DataKey);
			if (packets == null)
			{
				return;
			}
			foreach (string guid in packets.Keys)
			{
				if (!PacketDatas.Contains(guid))
				{
					PacketDatas.New(guid, packets.QueryData(guid));
				}
			}
		}
	}
}
