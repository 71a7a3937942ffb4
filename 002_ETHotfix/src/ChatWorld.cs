/*
 * World channel: player chats and server chats both go into the single "ChatWorld" box. Update
 * broadcasts that box to all players, and Sync replays it to a role entering the world.
 */
using ETModel;

namespace ETHotfix
{
    public class ChatWorld : AChat
    {
        public override int Channel => ChatChannel.World;

        public override void Send(Chat chat, string target = null)
        {
            SingleComponent<ChatComponent>.Instance.SendToBox(Channel, "ChatWorld", chat);
        }

        protected override void DoSend(Role role, Chat chat)
        {
            SingleComponent<ChatComponent>.Instance.SendToBox(Channel, "ChatWorld", chat);
        }

        public override void Sync(Role role)
        {
            SingleComponent<ChatComponent>.Instance.Sync(role, "ChatWorld");
        }
    }
}
