/*
 * Cross-server channel. Outgoing chats are stamped with this dist and posted to the other dists
 * through the zone API. Chats arriving from them land in the shared "ChatCross" box, which Sync
 * replays to players. MiaoMiao chats are taken in only when this server's legion component has
 * joined a zone.
 */
using ETModel;

namespace ETHotfix
{
    public class ChatCross : AChat
    {
        public override int Channel => ChatChannel.Cross;

        public override void Send(Chat chat, string target = null)
        {
            throw new System.NotImplementedException();
        }

        protected override void OnBuild(Role role, Chat chat)
        {
            chat.Dist = App.DistId;
        }

        protected override void DoSend(Role role, Chat chat)
        {
            Api.Zone.PostDists((ushort)ZoneMessage.Zone_Chat, AChat.Pack(chat));
        }

        public override void Receive(Chat chat)
        {
            if (chat.Type == ChatType.MiaoMiao && !SingleComponent<LegionComponent>.Instance.IsJoinZone()) return;

            SingleComponent<ChatComponent>.Instance.SendToBox(this.Channel, "ChatCross", chat);
        }

        public override void Sync(Role role)
        {
            SingleComponent<ChatComponent>.Instance.Sync(role, "ChatCross");
        }
    }
}
