using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 聊天箱: the recent messages of one chat room (a channel's box, e.g. the world or a legion),
    /// saved under Key ("channel:name"); the messages added since the last push wait for Take.
    /// </summary>
    public class ChatBox
    {
        /// <summary>
        /// How many messages a box keeps (guessed).
        /// </summary>
        public const int MaxHistory = 50;

        public int Channel { get; }

        public string Key { get; }

        public string Name { get; }

        private readonly List<Chat> m_History = new List<Chat>();

        private int m_NewCount;

        public ChatBox(int channel, string key, string name)
        {
            this.Channel = channel;
            this.Key = key;
            this.Name = name;
        }

        public void Add(Chat chat)
        {
            this.m_History.Add(chat);
            if (this.m_History.Count > MaxHistory)
            {
                this.m_History.RemoveAt(0);
            }
            this.m_NewCount = System.Math.Min(this.m_NewCount + 1, this.m_History.Count);
        }

        /// <summary>
        /// Fills the buffer with the messages added since the last Take, oldest first.
        /// </summary>
        public void Take(List<Chat> buffer)
        {
            buffer.Clear();
            for (int i = this.m_History.Count - this.m_NewCount; i < this.m_History.Count; i++)
            {
                buffer.Add(this.m_History[i]);
            }
            this.m_NewCount = 0;
        }

        /// <summary>
        /// Fills the buffer with every message kept, oldest first.
        /// </summary>
        public void GetHistory(List<Chat> buffer)
        {
            buffer.Clear();
            buffer.AddRange(this.m_History);
        }

        /// <summary>
        /// Puts back the messages saved (nothing new to push).
        /// </summary>
        public void SetHistory(List<Chat> chats)
        {
            this.m_History.Clear();
            this.m_NewCount = 0;
            if (chats == null)
            {
                return;
            }
            int skip = System.Math.Max(0, chats.Count - MaxHistory);
            for (int i = skip; i < chats.Count; i++)
            {
                this.m_History.Add(chats[i]);
            }
        }

        public void Clear()
        {
            this.m_History.Clear();
            this.m_NewCount = 0;
        }

        /// <summary>
        /// Removes the messages of this chat type.
        /// </summary>
        public void Remove(int chatType)
        {
            this.RemoveWhere(chat => chat.Type == chatType);
        }

        /// <summary>
        /// Removes the messages of this sender.
        /// </summary>
        public void Remove(long actorId)
        {
            this.RemoveWhere(chat => chat.ActorId == actorId);
        }

        /// <summary>
        /// Removes the message of this id.
        /// </summary>
        public void RemoveHistory(long id)
        {
            this.RemoveWhere(chat => chat.Id == id);
        }

        private void RemoveWhere(System.Predicate<Chat> match)
        {
            for (int i = this.m_History.Count - 1; i >= 0; i--)
            {
                if (match(this.m_History[i]))
                {
                    // A message not pushed yet leaves the new ones too.
                    if (i >= this.m_History.Count - this.m_NewCount)
                    {
                        this.m_NewCount--;
                    }
                    this.m_History.RemoveAt(i);
                }
            }
        }
    }
}
