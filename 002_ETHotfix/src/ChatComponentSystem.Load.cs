using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    // 聊天组件的加载与恢复
    public static partial class ChatComponentSystem
    {
        // How often the boxes are saved, in ms (guessed: every minute).
        private const long ScanInterval = 60 * 1000;

        /// <summary>
        /// Builds a handler of each chat channel (every IChat class) again, so a hotfix reload
        /// takes the reloaded ones, and starts the periodic save.
        /// </summary>
        public static void Load(this ChatComponent self)
        {
            self.Handlers.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (IChat)))
            {
                IChat handler = (IChat) Activator.CreateInstance(type);
                self.Handlers[handler.Channel] = handler;
            }
            self.Scanner?.Dispose();
            self.Scanner = Scanner.Create(ScanInterval, self.Scan);
        }

        /// <summary>
        /// Puts back the boxes saved in the "Chat" hash, each under its key "channel:name".
        /// </summary>
        private static async ETTask Restore(this ChatComponent self)
        {
            Dictionary<string, string> saved = await Redis.COMMON.GetHashAllAsync(HASH_KEY);
            if (saved == null)
            {
                return;
            }
            foreach (var pair in saved)
            {
                int split = pair.Key.IndexOf(':');
                if (split <= 0 || !int.TryParse(pair.Key.Substring(0, split), out int channel))
                {
                    continue;
                }
                string name = pair.Key.Substring(split + 1);
                if (!self.Box.TryGetValue(name, out ChatBox box))
                {
                    box = new ChatBox(channel, pair.Key, name);
                    self.Box.Add(name, box);
                }
                box.SetHistory(Chat.ToList(pair.Value));
            }
        }
    }
}
