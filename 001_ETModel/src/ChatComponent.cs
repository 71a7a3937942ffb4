using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The chat of the game server: a handler per channel, the boxes by name, the boxes with
    /// messages waiting to be pushed (Dirties) and a buffer the boxes fill.
    /// </summary>
    public class ChatComponent : SingleComponent<ChatComponent>
    {
        public Dictionary<int, IChat> Handlers = new Dictionary<int, IChat>();

        public Dictionary<string, ChatBox> Box = new Dictionary<string, ChatBox>();

        public HashSet<ChatBox> Dirties = new HashSet<ChatBox>();

        public List<Chat> Buffer = new List<Chat>();

        /// <summary>
        /// Runs the periodic save of the boxes.
        /// </summary>
        public Scanner Scanner;
    }
}
