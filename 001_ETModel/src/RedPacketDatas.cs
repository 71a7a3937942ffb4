/*
 * Keeps the red packets as RedPacketData entities by guid under the "packets" key.
 * DefaultCreateChildEntity builds each packet entity. GetPacketData looks a packet up by its guid,
 * and CreateNewPacket adds a new one with its fields filled in.
 */
namespace ETModel
{
	/// <summary>
	/// 红包列表: the red packets by guid.
	/// </summary>
	public class RedPacketDatas : DContainer
	{
		public override string DataKey => "packets";

		/// <summary>
		/// The entities, as packets.
		/// </summary>
		public new System.Collections.Generic.IEnumerable<RedPacketData> Values => System.Linq.Enumerable.Cast<RedPacketData>(base.Values);

		public RedPacketDatas(DDomain domain, DData db) : base(domain, db, false, true)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new RedPacketData(this, index, entityDB, isDirty);
		}

		public RedPacketData GetPacketData(string guid)
		{
			return Query<RedPacketData>(guid);
		}

		/// <summary>
		/// The caller picks the guid, and each other argument is written as given into the packet
		/// field of the same name.
		/// </summary>
		public RedPacketData CreateNewPacket(string guid, string playerGuid, string playerName, int dist, int themeId, int packetId, int strId,
			int rangeId, int randomId, int createTime, string legionId)
		{
			RedPacketData packet = (RedPacketData)New(guid, new DData());
			packet.PlayerGuid = playerGuid;
			packet.PlayerName = playerName;
			packet.Dist = dist;
			packet.ThemeId = themeId;
			packet.PacketId = packetId;
			packet.StrId = strId;
			packet.RangeId = rangeId;
			packet.RandomId = randomId;
			packet.CreateTime = createTime;
			packet.LegionId = legionId;
			// The takers' bag starts empty, so a new packet has no shares taken.
			packet.PlayerData = new DData();
			return packet;
		}
	}
}
