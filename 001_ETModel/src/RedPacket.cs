namespace ETModel
{
	/// <summary>
	/// The data of the game server's 红包 (red packets), kept in redis under its name (guessed): the packets
	/// by guid under "packets" (guessed).
	/// </summary>
	public class RedPacket : GameplayDomain
	{
		public RedPacketDatas PacketDatas { get; private set; }

		public RedPacket()
			: base("RedPacket") { }

		protected override void Import(DData data)
		{
			PacketDatas = AddDContainer(new RedPacketDatas(this, data));
		}
	}
}
