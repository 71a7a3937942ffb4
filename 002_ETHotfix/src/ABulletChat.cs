/*
 * Validates and dispatches bullet chat for one room, with subclasses choosing the room, whether it
 * is zone-wide, the round check and the zone time version. Callers run Check first, which returns
 * an error key or marks chat.State, then Send, which stamps the sender fields and routes by that
 * state. DoSend either posts to every dist through the zone API or drops the chat straight into
 * the local box. Receive is the inbound side that puts a chat arriving from a dist into the box.
 */
using ETModel;

namespace ETHotfix
{
    public abstract class ABulletChat : IBulletChatHandler
    {
        public abstract int Room { get; }

        protected abstract bool IsZone { get; }

        /// <summary>
        /// Order is rate limit, round expiry, bans, then text rules. A banned sender gets state 1
        /// and no error, so the request still succeeds. Text rules run only for type 0.
        /// </summary>
        public virtual string Check(Role role, BulletChat chat)
        {
            var err = SingleComponent<ChatComponent>.Instance.CheckTimeLimit(role);
            if (err is not null) return err;

            err = CheckExpired(role, chat);
            if (err is not null) return err;


            if (role.SerProfile.IsBanChat || role.Player.User.IsBanChat)
            {
                chat.State = 1;
                return null;
            }

            if (chat.Type == 0)
            {
                err = SingleComponent<ChatComponent>.Instance.CheckMessage(chat.Message);
                if (err is not null) return err;

                // A fraud hit sets state 2 and stops before the word check. A word hit sets state
                // 3 and filters the text in place, and that filtered chat is still sent on.
                if (!WordFilter.I.CheckFraud(chat.Message))
                {
                    chat.State = 2;
                    return null;
                }

                if (!WordFilter.I.CheckWord(chat.Message))
                {
                    chat.State = 3;
                    chat.Filter();
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// By default nothing expires; the cup rooms override this to compare rounds.
        /// </summary>
        protected virtual string CheckExpired(Role role, BulletChat chat)
        {
            return null;
        }

        public void Receive(int dist, BulletChat chat)
        {
            // The flag is true only when the chat came from this server's own dist.
            SingleComponent<BulletChatComponent>.Instance.SendToBox(chat, dist == App.DistId);
        }

        public void Send(Role role, BulletChat chat)
        {
            chat.Id = IdGenerater.GenerateId();
            chat.ActorId = role.ActorId;
            chat.Name = role.Name;
            chat.Dist = role.Figure.DistId;

            // States 1 and 2 are pushed back to the sender alone, so the sender sees the chat
            // while nobody else does.
            switch (chat.State)
            {
                case 1 or 2:
                    role.SendMessage(MSGID.MSG_PUSH_BULLET_CHAT_MESSAGE, new DData { ["c"] = chat });
                    break;
                default:
                    this.DoSend(role, chat);
                    break;
            }
            // Only type 2 chats are logged, whatever their state.
            if (chat.Type == 2)
            {
                DA.LogChat(role, chat);
            }
        }

        protected virtual void DoSend(Role role, BulletChat chat)
        {
            if (IsZone)
            {
                // The version comes from GetTimeVersion, which is game now unless a room overrides
                // it.
                Api.Zone.PostDists(GetTimeVersion(), (ushort)ZoneMessage.Zone_BulletChat, new DData { ["c"] = chat, ["dist"] = App.DistId });
            }
            else
            {
                SingleComponent<BulletChatComponent>.Instance.SendToBox(chat, true);
            }
        }

        protected virtual long GetTimeVersion() => DateMgr.Game.Now;
    }
}
