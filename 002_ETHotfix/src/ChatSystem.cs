/*
 * System channel that players can never post to, because Check always returns Chat_BadChannel.
 * Server code uses Send: a null target stores the chat in the shared "ChatSystem" box for
 * broadcast and history, while a target gets it directly and nothing is stored.
 */
using ETModel;

namespace ETHotfix
{
    public class ChatSystem : AChat
    {
        public override int Channel => ChatChannel.System;

        public override async ETTask<string> Check(Role role, Chat chat)
        {
            return $"Chat_BadChannel";
        }

        public override void Send(Chat chat, string target)
        {
            if (target is null)
            {
                SingleComponent<ChatComponent>.Instance.SendToBox(Channel, "ChatSystem", chat);
            }
            else
            {
                SingleComponent<PlayerComponent>.Instance.Send(target, MSGID.MSG_PUSH_CHAT_MESSAGE, Pack(chat));
            }
        }

        protected override void DoSend(Role role, Chat chat)
        {
            throw new System.NotImplementedException();
        }

        public override void Sync(Role role)
        {
            SingleComponent<ChatComponent>.Instance.Sync(role, "ChatSystem");
        }
    }
}
