using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerComponentSystem
    {
        /// <summary>
        /// The inactive players are looked for once per interval (ms); the interval is a guess.
        /// </summary>
        public const int ScanInterval = 60 * 1000;

        /// <summary>
        /// Binds every action on a player to this code (OnBeginAction, OnEndAction) and the role's
        /// level counts to LevelHelper, and starts the shared loads and the recycle scanner.
        /// </summary>
        public static void Awake(this PlayerComponent self)
        {
            self.Task = ShareTask.Create(self.LoadPlayers);
            self.Load();
        }

        /// <summary>
        /// Rebinds all of it to the loaded code; the loads under way end as before.
        /// </summary>
        public static void Load(this PlayerComponent self)
        {
            Player.BeginActionProxy = OnBeginAction;
            Player.EndActionProxy = OnEndAction;
            Role.TotalLevelCounter = (chapter, level, isCurrent) => SingleComponent<LevelHelper>.Instance.GetTotalLevelCount(chapter, level, isCurrent);
            self.Task.Rebind(self.LoadPlayers);

            self.PushHandlers.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (IPushHandler)))
            {
                IPushHandler handler = (IPushHandler) Activator.CreateInstance(type);
                self.PushHandlers.Add(handler.Name, handler);
            }

            self.Scanner?.Dispose();
            self.Scanner = Scanner.Create(ScanInterval, self.Scan);
        }

        static void LoadPlayers(this PlayerComponent self, List<string> guids)
        {
            foreach (string guid in guids)
            {
                self.LoadPlayerAsync(guid).Coroutine();
            }
        }

        /// <summary>
        /// The wait for the guid ends whether the load found the player or not.
        /// </summary>
        static async ETVoid LoadPlayerAsync(this PlayerComponent self, string guid)
        {
            try
            {
                if (self.Get(guid) == null)
                {
                    await self.LoadFromRedis(guid);
                }
            }
            catch (Exception e)
            {
                Log.Error($"load player {guid} fail: {e}");
            }
            finally
            {
                self.Task.SetResult(new[] { guid });
            }
        }

        /// <summary>
        /// The player in memory, else loaded from Redis; null when it has no data.
        /// </summary>
        public static async ETTask<Player> GetOrLoad(this PlayerComponent self, long actorId)
        {
            return self.Get(actorId) ?? await self.LoadPlayer(actorId);
        }

        #region 消息

        /// <summary>
        /// Messages reach only the connected players in memory.
        /// </summary>
        public static void Send(this PlayerComponent self, long actorId, ushort opcode, DData data)
        {
            self.Get(actorId)?.SendMessage(opcode, data);
        }

        public static void Send(this PlayerComponent self, IEnumerable<string> guids, ushort opcode, DData data)
        {
            foreach (string guid in guids)
            {
                self.Send(guid, opcode, data);
            }
        }

        /// <summary>
        /// To every player in memory that the match function (when given) accepts.
        /// </summary>
        public static void Broadcast(this PlayerComponent self, ushort opcode, DData data, Func<Player, bool> matchFunc = null)
        {
            foreach (Player player in self.GetAll())
            {
                if (matchFunc == null || matchFunc(player))
                {
                    player.SendMessage(opcode, data);
                }
            }
        }

        public static void Broadcast<T>(this PlayerComponent self, ushort opcode, DData data, T arg, Func<Player, T, bool> matchFunc)
        {
            self.Broadcast(opcode, data, player => matchFunc(player, arg));
        }

        #endregion

        #region 玩家操作

        /// <summary>
        /// Queues the action on the player in memory; false when the player is not in memory.
        /// </summary>
        public static bool SendAction(this PlayerComponent self, long actorId, Action<Role> action, string actionName)
        {
            Player player = self.Get(actorId);
            if (player == null)
            {
                return false;
            }
            player.SendAction(action, actionName);
            return true;
        }

        public static bool SendAction(this PlayerComponent self, long actorId, Func<Role, ETTask> action, string actionName)
        {
            Player player = self.Get(actorId);
            if (player == null)
            {
                return false;
            }
            player.SendAction(action, actionName);
            return true;
        }

        public static bool SendAction(this PlayerComponent self, string guid, Action<Role> action, string actionName)
        {
            return self.SendAction(guid.UID(), action, actionName);
        }

        public static bool SendAction(this PlayerComponent self, string guid, Func<Role, ETTask> action, string actionName)
        {
            return self.SendAction(guid.UID(), action, actionName);
        }

        public static void BroadcastAction(this PlayerComponent self, Action<Role> action, string actionName)
        {
            foreach (Player player in self.GetAll())
            {
                player.SendAction(action, actionName);
            }
        }

        public static void BroadcastAction(this PlayerComponent self, Func<Role, ETTask> action, string actionName)
        {
            foreach (Player player in self.GetAll())
            {
                player.SendAction(action, actionName);
            }
        }

        /// <summary>
        /// A horn to every player in memory that the match function (when given) accepts.
        /// </summary>
        public static void ServerHorn(this PlayerComponent self, int type, Func<Player, bool> matchFunc, params object[] args)
        {
            self.Broadcast(Player.HornOpcode, new DData("type", type, "list", args), matchFunc);
        }

        #endregion

        #region 推送

        /// <summary>
        /// The pushes waiting for a player, by the order they came in (the key is guessed).
        /// </summary>
        public static string PUSH_KEY(string guid)
        {
            return RedisConst.GenerateKey(guid, "push");
        }

        /// <summary>
        /// The push is kept in Redis until the player's role runs it: at once when the player is
        /// connected, else when it next logs in (or is loaded to run an action).
        /// </summary>
        public static void Push(this PlayerComponent self, string guid, string type, DData args = null)
        {
            self.PushAsync(guid, type, args).Coroutine();
        }

        public static void Push(this PlayerComponent self, long actorId, string type, DData args = null)
        {
            self.PushAsync(actorId.UID(), type, args).Coroutine();
        }

        public static void PushBatch(this PlayerComponent self, IEnumerable<string> guids, string type, DData args = null)
        {
            foreach (string guid in guids)
            {
                self.Push(guid, type, args);
            }
        }

        static async ETVoid PushAsync(this PlayerComponent self, string guid, string type, DData args)
        {
            DData push = new DData(2);
            push.Set("type", type);
            push.Set("args", args);
            await Redis.USER.SafeSetHashAsync(PUSH_KEY(guid), IdGenerater.GenerateId().ToString(), push.ToRedis());

            Player player = self.Get(guid);
            if (player != null && player.IsConnected)
            {
                await self.LoginAndRun(player.ActorId, role => self.ProcessPush(role), type);
            }
        }

        /// <summary>
        /// Runs the pushes waiting for the role, oldest first; each is taken away before it runs,
        /// so one that fails is not run again.
        /// </summary>
        public static async ETTask ProcessPush(this PlayerComponent self, Role role)
        {
            string key = PUSH_KEY(role.Guid);
            Dictionary<string, string> pushes = await Redis.USER.GetHashAllAsync(key);
            if (pushes == null || pushes.Count == 0)
            {
                return;
            }

            await Redis.USER.SafeRemoveMultiHashAsync(key, pushes.Keys.ToList());
            foreach (KeyValuePair<string, string> kv in pushes.OrderBy(kv => long.Parse(kv.Key)))
            {
                DData push = DData.FromRedis(kv.Value);
                string type = push.QueryString("type");
                if (!self.PushHandlers.TryGetValue(type, out IPushHandler handler))
                {
                    Log.Error($"[{role.Guid}] no push handler {type}");
                    continue;
                }

                try
                {
                    await handler.Run(role, push.QueryData("args") ?? new DData());
                }
                catch (Exception e)
                {
                    Log.Error($"[{role.Guid}] push {type} fail: {e}");
                }
            }
        }

        #endregion
    }
}
