/*
 * Runs the chat component: per-name ChatBox histories are held in memory, saved to a Redis hash
 * and restored on Init. It also holds the request handlers for sending, sharing and ban messages,
 * plus the checks the channel handlers call. A player chat is routed by channel to an AChat
 * handler, which usually ends in SendToBox; that appends to a box and marks it dirty. Each Update
 * drains the dirty boxes, broadcasts to the right audience, then empties the dirty set. One Buffer
 * list is reused for every box read, so each caller consumes it before the next read.
 */
using ETModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    [ObjectSystem]
    public class ChatComponentAwakeSystem : AwakeSystem<ChatComponent>
    {
        public override void Awake(ChatComponent self)
        {
            self.Awake();
        }
    }

    [ObjectSystem]
    public class ChatComponentLoadSystem : LoadSystem<ChatComponent>
    {
        public override void Load(ChatComponent self)
        {
            self.Load();
        }
    }

    [ObjectSystem]
    public class ChatComponentUpdateSystem : UpdateSystem<ChatComponent>
    {
        public override void Update(ChatComponent self)
        {
            self.Update();
        }
    }

    public static partial class ChatComponentSystem
    {
        /// <summary>
        /// Redis hash key; each box is one field inside it.
        /// </summary>
        public static string HASH_KEY = "Chat";

        /// <summary>
        /// Minimum gap between a role's chats, in DateMgr.Game.Now units, used by CheckTimeLimit.
        /// </summary>
        public static int INTERVAL = 5;

        /// <summary>
        /// Maximum message length for CheckMessage; 160 characters pass and 161 fail.
        /// </summary>
        public static int MAX_LENGTH = 160;

        /// <summary>
        /// Awake only runs Load; restoring stored history is left to Init.
        /// </summary>
        public static void Awake(this ChatComponent self)
        {
            self.Load();
        }

        public static async ETTask Init(this ChatComponent self)
        {
            await self.Restore();
        }

        public static async ETTask Unload(this ChatComponent self)
        {
            await self.Save();
        }

        /// <summary>
        /// Starts a save in the background without awaiting it.
        /// </summary>
        private static void Scan(this ChatComponent self)
        {
            self.Save().Coroutine();
        }

        /// <summary>
        /// Writes each box's whole history as one field keyed by box.Key, serialized by
        /// Chat.ToString. Box names are unique in the dictionary, so the keys built from them are
        /// unique too. Nothing is written when there are no boxes.
        /// </summary>
        private static async ETTask Save(this ChatComponent self)
        {
            var dict = new Dictionary<string, string>();
            foreach (var box in self.Box.Values)
            {
                box.GetHistory(self.Buffer);
                dict.Add(box.Key, Chat.ToString(self.Buffer));
            }

            if (dict.Count > 0)
            {
                await Redis.COMMON.SafeSetMultiHashAsync(HASH_KEY, dict);
            }
        }

        /// <summary>
        /// The audience depends on the channel. Party goes to the legion named by the box, CampWar
        /// goes to players whose faction matches the parsed box name, and every other channel goes
        /// to all players.
        /// </summary>
        public static void Update(this ChatComponent self)
        {
            foreach (var box in self.Dirties)
            {
                box.Take(self.Buffer);
                // An empty take skips the broadcast, but the box still leaves the dirty set below.
                if (self.Buffer.Count > 0)
                {
                    var data = Pack(self.Buffer);
                    switch (box.Channel)
                    {
                        case ChatChannel.Party:
                            LegionSystem.Broadcast(SingleComponent<LegionComponent>.Instance, box.Name, MSGID.MSG_PUSH_CHAT_MESSAGE, data);
                            break;
                        case ChatChannel.CampWar:
                            // A box name that is not a positive integer is skipped.
                            if (ChatCampWar.TryGetFactionId(box.Name, out var factionId))
                            {
                                SingleComponent<PlayerComponent>.Instance.Broadcast(MSGID.MSG_PUSH_CHAT_MESSAGE, data, factionId, ChatCampWar.MatchFaction);
                            }
                            break;
                        default:
                            SingleComponent<PlayerComponent>.Instance.Broadcast(MSGID.MSG_PUSH_CHAT_MESSAGE, data);
                            break;
                    }
                }
            }
            // Emptied after the loop, so the next update only sees boxes touched since then.
            self.Dirties.Clear();
        }

        /// <summary>
        /// Empties every box and saves in the background, so the stored history is emptied as well.
        /// </summary>
        public static void Clear(this ChatComponent self)
        {
            foreach (var box in self.Box.Values)
            {
                box.Clear();
            }
            self.Save().Coroutine();
        }

        /// <summary>
        /// Like Clear, but only for boxes of the given channel.
        /// </summary>
        public static void Clear(this ChatComponent self, int channel)
        {
            foreach (var box in self.Box.Values)
            {
                if (box.Channel == channel)
                {
                    box.Clear();
                }
            }
            self.Save().Coroutine();
        }

        /// <summary>
        /// Removes one chat type from the channel's boxes in memory only. No save follows, so the
        /// stored copy keeps those chats until the next save.
        /// </summary>
        public static void Clear(this ChatComponent self, int channel, int chatType)
        {
            foreach (var box in self.Box.Values)
            {
                if (box.Channel == channel)
                {
                    box.Remove(chatType);
                }
            }
        }

        public static void Remove(this ChatComponent self, string guid)
        {
            // The guid is turned into an actor id, and that actor's chats are stripped from every
            // box.
            self.Remove(RadixHelper.UID(guid));
        }

        public static void Remove(this ChatComponent self, long actorId)
        {
            foreach (var box in self.Box.Values)
            {
                box.Remove(actorId);
            }
        }

        /// <summary>
        /// Removes one chat id from the history of each box in the channel.
        /// </summary>
        public static void Remove(this ChatComponent self, int channel, long id)
        {
            foreach (var box in self.Box.Values)
            {
                if (box.Channel == channel)
                {
                    box.RemoveHistory(id);
                }
            }
        }

        public static AChat GetHandler(this ChatComponent self, int channel)
        {
            // Null when the channel has no handler or its handler is not an AChat.
            return CollectionHelper.GetValue(self.Handlers, channel) as AChat;
        }

        public static void SendToBox(this ChatComponent self, int channel, string name, Chat chat)
        {
            // The lookup uses the name alone, and the channel only matters when a box is created,
            // so callers keep names distinct across channels. The stored key is "channel:name".
            if (!self.Box.TryGetValue(name, out var box))
            {
                box = new ChatBox(channel, $"{channel}:{name}", name);
                self.Box.Add(box.Name, box);
            }

            box.Add(chat);
            self.Dirties.Add(box);
        }

        public static void Sync(this ChatComponent self, Role role)
        {
            // Each registered handler pushes its own history to the role; handlers that keep none
            // do nothing.
            foreach (var entry in self.Handlers)
            {
                entry.Value.Sync(role);
            }
        }

        public static void Sync(this ChatComponent self, Role role, string name)
        {
            // Nothing is sent when the box is missing or has no history.
            if (self.Box.TryGetValue(name, out var box))
            {
                box.GetHistory(self.Buffer);
                if (self.Buffer.Count > 0)
                {
                    role.SendMessage(MSGID.MSG_PUSH_CHAT_MESSAGE, Pack(self.Buffer));
                }
            }
        }

        /// <summary>
        /// Like the role overload, but returns the packed data. An empty DData means there is no
        /// box or no history.
        /// </summary>
        public static DData Sync(this ChatComponent self, string name)
        {
            if (self.Box.TryGetValue(name, out var box))
            {
                box.GetHistory(self.Buffer);
                if (self.Buffer.Count > 0)
                {
                    return Pack(self.Buffer);
                }
            }
            return new DData();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static DData Pack(List<Chat> chats)
        {
            return new DData { ["cs"] = chats };
        }

        public static void SendChat(this ChatComponent self, Role role, Chat chat)
        {
            // Chats on a channel with no AChat handler are dropped.
            self.GetHandler(chat.Channel)?.Send(role, chat);
        }

        /// <summary>
        /// Server-side send. It stamps id, time and sender fields itself, without relics or
        /// OnBuild, and calls the handler's target overload, so Check and the state routing are
        /// skipped.
        /// </summary>
        public static void SendChat(this ChatComponent self, string target, Chat chat, Role role)
        {
            chat.Id = IdGenerater.GenerateId();
            chat.Time = DateMgr.Game.Now;

            chat.ActorId = role.ActorId;
            chat.Name = role.Name;
            chat.Icon = role.Icon;
            chat.HeadFrame = role.Figure.Frame;
            chat.ChatFrame = role.Profile.ChatFrame;
            chat.Title = role.Figure.Title;
            self.GetHandler(chat.Channel)?.Send(chat, target);
        }

        /// <summary>
        /// Steps run in order: parse, emoticon availability, handler lookup, the channel gate for
        /// Normal and Emoticon, the handler's Check, then Send. LastChatTime is updated only after
        /// a send, and that is the time CheckTimeLimit measures from.
        /// </summary>
        public static async ETTask<DData> CMD_CHAT_SEND(this ChatComponent self, Role role, DData args)
        {
            var chat = args.Query<Chat>("c");
            if (chat is null)
            {
                return ResponseUtil.CommonError();
            }

            //emoticon re-check if can send
            if (chat.Type is ChatType.Emoticon)
            {
                if (!EmoticonConfigCategory.Instance.CanSend(chat.Payload, role.Player))
                {
                    return ResponseUtil.CommonError("Emoticon_Unavailable");
                }
            }
            var handler = self.GetHandler(chat.Channel);
            if (handler is null)
            {
                // 只有频道不存在的时候，才有这个错误提示。正常游戏中是不会出现的
                return ResponseUtil.CommonError();
            }

            // Other chat types skip the channel gate and go straight to the handler's Check.
            if (chat.Type is ChatType.Normal or ChatType.Emoticon)
            {
                var err = self.CheckChannelLimit(role, chat.Channel);
                if (err is not null)
                {
                    return ResponseUtil.CommonError(err);
                }
            }

            var errMsg = await handler.Check(role, chat);
            if (errMsg is not null)
            {
                return ResponseUtil.CommonError(errMsg);
            }

            handler.Send(role, chat);
            role.LastChatTime = DateMgr.Game.Now;

            // The first share of the week sets the weekly flag and grants the bonus once.
            if (chat.Channel is ChatChannel.Share && !role.Weekly.IsDrawShared)
            {
                role.Weekly.IsDrawShared = true;
                role.GiveBonus(1002, 100, "十连分享");
            }

            role.AddRecord(Task_Option.sendChat, 1);
            return await ResponseUtil.SuccessTask();
        }

        public static async ETTask<DData> CMD_CHAT_REPORT(this ChatComponent self, Role role, DData args)
        {
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Validates the id, then records it in the daily list and grants the configured item when
        /// Item is above zero. When Select returns null, nothing is recorded and success is still
        /// returned.
        /// </summary>
        public static async ETTask<DData> CMD_CHAT_SHARE_DRAW(this ChatComponent self, Role role, DData args)
        {
            var id = args.QueryString("id");

            var errMsg = self.CheckShareDrawBonus(role, id);
            if (errMsg != null)
            {
                return ResponseUtil.CommonError(errMsg);
            }

            var cfg = ShareDrawConfigCategory.Instance.Select();
            if (cfg is not null)
            {
                // The list is created on first use.
                role.Daily.ShareDrawRecords = role.Daily.ShareDrawRecords ?? new();
                role.Daily.ShareDrawRecords.Add(id);
                if (cfg.Item > 0)
                {
                    role.GiveBonus(cfg.Item, cfg.Amount, "十连分享");
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Updates the ban tips and time of an online player and syncs the user.
        /// </summary>
        public static async ETTask MSG_L2G_BAN_CHAT(this ChatComponent self, DData args)
        {
            var guid = args.QueryString("guid");
            var data = args.Query<BlackChat>("user");
            var player = SingleComponent<PlayerComponent>.Instance.Get(guid);
            if (player?.User is not null)
            {
                player.User.BanChatTips = data.Reason;
                player.User.BanChatTime = data.Time;
                player.SyncUser();
            }

            // A negative time purges the player's messages from every box, even when the player is
            // not online.
            if (data.Time < 0)
            {
                SingleComponent<ChatComponent>.Instance.Remove(guid);
            }

            await ETTask.CompletedTask;
        }

        /// <summary>
        /// Clears the ban fields only when the player is online; nothing else is touched.
        /// </summary>
        public static async ETTask MSG_L2G_UNBAN_CHAT(this ChatComponent self, DData args)
        {
            var guid = args.QueryString("guid");

            var player = SingleComponent<PlayerComponent>.Instance.Get(guid);
            if (player?.User is not null)
            {
                player.User.BanChatTips = null;
                player.User.BanChatTime = 0;
                player.SyncUser();
            }

            await ETTask.CompletedTask;
        }

        /// <summary>
        /// A chat arriving from another server is handed to the Cross handler's Receive.
        /// </summary>
        public static async ETTask MSG_G2G_CROSS_CHAT(this ChatComponent self, DData args)
        {
            var chat = args.Query<Chat>("c");
            var handler = self.GetHandler(ChatChannel.Cross);
            handler?.Receive(chat);
            await ETTask.CompletedTask;
        }

        #region Utils

        public static string CheckTimeLimit(this ChatComponent self, Role role)
        {
            // With INTERVAL 5 and a last chat at 100, a chat at 104 returns Chat_Frequently, and
            // from 105 on it is allowed.
            return role.LastChatTime + INTERVAL <= DateMgr.Game.Now ? null : $"Chat_Frequently";
        }

        public static string CheckChannelLimit(this ChatComponent self, Role role, int channel)
        {
            // Either condition is enough: a total charged of at least `charged`, or a pass level
            // of at least `pass`.
            string Check(Role target, int charged, int pass, string errMsg)
            {
                if (target.Charge.TotalCharged >= charged) return null;
                if (target.TotalPassLevel >= pass) return null;
                return errMsg;
            }
            switch (channel)
            {
                case ChatChannel.World:
                    // For example, charged 0 with level 60 passes, while charged 5 with level 54
                    // fails.
                    return Check(role, 6, 55, $"Chat_WorldLimit");
                case ChatChannel.Cross:
                    return Check(role, 30, 75, $"Chat_CrossLimit");
                case ChatChannel.CampWar:
                    if (!role.CampWarInfo.IsAssigned())
                    {
                        return $"CampWar_NotAssigned";
                    }
                    return null;
                default:
                    return null;
            }
        }

        public static string CheckMessage(this ChatComponent self, string message)
        {
            // A message of only whitespace counts as empty. Length is counted in UTF-16 chars.
            if (string.IsNullOrWhiteSpace(message))
            {
                return $"Chat_Empty";
            }
            if (message.Length > MAX_LENGTH)
            {
                return $"Chat_TooLong";
            }
            return null;
        }

        public static string CheckShareDrawBonus(this ChatComponent self, Role role, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return $"Chat_Empty";
            }
            // A null list means no shares yet today. At most 10 distinct ids are allowed per day,
            // so the 11th, or any repeat, is refused.
            var records = role.Daily.ShareDrawRecords;
            if (records is not null)
            {
                if (records.Count >= 10)
                {
                    return $"Chat_ShareDrawTimes";
                }
                if (records.Contains(id))
                {
                    return $"Chat_SharedTheirs";
                }
            }
            return null;
        }
        #endregion
    }
}
