using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A cross chat another dist posted through the zone (ChatCross, ZoneMessage.Zone_Chat), into this dist's cross channel.
	/// </summary>
	public class MSG_G2G_CROSS_CHAT : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2G_CROSS_CHAT;
		protected override ETTask Process(DData args) {
			return ChatComponentSystem.MSG_G2G_CROSS_CHAT(SingleComponent<ChatComponent>.Instance, args);
		}
	}
}
