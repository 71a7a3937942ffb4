/*
 * Shared pipeline for regular chat channels. Check applies the rate limit, ban and text rules, and
 * Send fills the sender fields and routes the message. Subclasses supply the channel, DoSend and
 * an optional OnBuild. Check either returns an error key or sets chat.State, and Send must come
 * after a passing Check because it routes on that state. Sync does nothing here, so channels that
 * keep history override it.
 */
using ETModel;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    public abstract class AChat : IChat
    {
        /// <summary>
        /// Unlike the bullet version, Normal text also goes through the awaited WordFilterComponent
        /// check for the player before the local fraud and word checks.
        /// </summary>
        public override async ETTask<string> Check(Role role, Chat chat)
        {
            var err = SingleComponent<ChatComponent>.Instance.CheckTimeLimit(role);
            if (err is not null) return err;

            // Banned senders pass with state 1 and skip every text check.
            if (role.SerProfile.IsBanChat || role.Player.User.IsBanChat)
            {
                chat.State = 1;
                return null;
            }

            if (chat.Type == ChatType.Normal)
            {
                err = SingleComponent<ChatComponent>.Instance.CheckMessage(chat.Message);
                if (err is not null) return err;

                err = await SingleComponent<WordFilterComponent>.Instance.CheckMessage(role.Player, chat.Message);
                if (err is not null) return err;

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
        /// Sealed so every channel stamps id, time and sender appearance the same way before
        /// routing.
        /// </summary>
        public sealed override void Send(Role role, Chat chat)
        {
            chat.Id = IdGenerater.GenerateId();
            chat.Time = DateMgr.Game.Now;

            chat.ActorId = role.ActorId;
            chat.Name = role.Name;
            chat.Icon = role.Icon;
            chat.HeadFrame = role.Figure.Frame;
            chat.ChatFrame = role.Profile.ChatFrame;
            chat.Title = role.Figure.Title;
            // Relics are left null when the profile hides the relic display.
            chat.Relics = role.Profile.HideRelicDisplay ? null : role.Figure.Relics;
            // OnBuild runs after the common fields, so a channel can add its own target fields
            // that DoSend and clients rely on.
            this.OnBuild(role, chat);

            switch (chat.State)
            {
                case 1 or 2:
                    role.SendMessage(MSGID.MSG_PUSH_CHAT_MESSAGE, Pack(chat));
                    break;
                default:
                    this.DoSend(role, chat);
                    break;
            }

            // Normal chats are logged even when state 1 or 2 held them back from others.
            if (chat.Type == ChatType.Normal)
            {
                DA.LogChat(role, chat);
            }
        }

        public override void Sync(Role role)
        {
        }

        public override void Receive(Chat chat)
        {
            throw new System.NotImplementedException();
        }

        protected abstract void DoSend(Role role, Chat chat);

        protected virtual void OnBuild(Role role, Chat chat)
        {
        }


        /// <summary>
        /// Wraps a single chat under key "c"; pushes from boxes use "cs" for lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected static DData Pack(Chat chat)
        {
            return new DData { ["c"] = chat };
        }
    }
}
