/*
 * Share channel. A chat passes only if its channel counts as a share channel and it then clears
 * the base rules. It is broadcast straight to all players without a box, so Sync has nothing to
 * replay.
 */
using ETModel;

namespace ETHotfix
{
    public class ChatShare : AChat
    {
        public override int Channel => ChatChannel.Share;

        public override async ETTask<string> Check(Role role, Chat chat)
        {
            if (!ChatType.IsShareChannel(chat.Channel))
            {
                return $"Chat_BadChannel";
            }

            var errMsg = await base.Check(role, chat);
            if (errMsg is not null)
            {
                return errMsg;
            }
            return null;
        }

        public override void Send(Chat chat, string target)
        {
            throw new System.NotImplementedException();
        }

        protected override void DoSend(Role role, Chat chat)
        {
            SingleComponent<PlayerComponent>.Instance.Broadcast(MSGID.MSG_PUSH_CHAT_MESSAGE, Pack(chat));
        }
    }
}
