/*
 * Runs the login server's side of the dists: it loads each dist's info and registration count from
 * Redis, saves changed dists back, checks channel logins and registers accounts on a dist, and
 * forwards logins to the dist's game server. A client login goes Login, then DoVerify (channel
 * check and registration), then DoLogin (ticket, role lookup or creation, game server call).
 * Reconnect goes straight to DoLogin with the stored ticket. Each account's Redis hash maps dist
 * id strings to role guids, next to the ticket, device and ticket expiry fields. Other handlers
 * let game and admin servers bind, unbind, transfer, query and sanction those roles.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ETModel;
using Newtonsoft.Json;

namespace ETHotfix
{
    public static partial class LoginServerComponentSystem
    {
        /// <summary>
        /// 48*3600 = 172800, added to DateMgr.Game.Now to get a ticket's expiry (48 hours when that
        /// clock counts seconds).
        /// </summary>
        private const int TICKET_EXPIRE_PERIOD = 48*3600;

        /// <summary>
        /// Hash key that holds each dist's registration count, read on restore and reload and
        /// written by the registration Lua script.
        /// </summary>
        private const string REGISTER_KEY = "distr";

        /// <summary>
        /// The returned task must be awaited for the pending dist data to be written before the
        /// component goes away.
        /// </summary>
        public static ETTask Unload(this LoginServerComponent self)
        {
            return self.SaveAll();
        }

        public static async ETTask Init(this LoginServerComponent self)
        {
            await self.Restore();
        }

        /// <summary>
        /// Dists come from the configured Servers2 keys. Dists missing in Redis are created fresh,
        /// and the configured name overrides the stored one.
        /// </summary>
        private static async ETTask Restore(this LoginServerComponent self)
        {
            LoginServerConfig config = App.Config.LoginServer;
            string[] list = config.Servers2.Keys.ToArray();
            var keys = await Redis.GetDists(list);
            foreach (var kv in keys)
            {
                var dist = kv.Value != null ? DistInfo.Restore(kv.Key, kv.Value) : DistInfo.Create(kv.Key);
                self.Dists.Add(dist.DistId, dist);
                dist.Refresh(config.GetDist(dist.DistId));
            }
            // The values come back in the same order as list, so regis[i] is the count for
            // list[i]. Empty or non-numeric values are skipped and keep the count DistInfo already
            // has.
            var regis = await Redis.LOGIN.GetMultiHashAsync(REGISTER_KEY, list);
            for (int i = 0; i < list.Length; i++)
            {
                if (int.TryParse(regis[i], out int rei))
                {
                    self.SetRegister(int.Parse(list[i]), rei);
                }
            }

            // Set only after both passes, because SaveAsync exports just syncable dists and so
            // never writes a dist whose count has not been loaded yet.
            foreach (var dist in self.Dists.Values)
            {
                dist.SetSyncable();
            }

            // As after a reload (LoadDists), the game servers of the dists are told the login side is ready.
            InnerCommand.Post(App.Config.LoginServer.EnumerateDists(list), IMSGID.MSG_L2G_SERVER_READY, DData.Empty);
        }

        /// <summary>
        /// Only a non-null config whose name differs changes anything. The stored name stays when
        /// the dist has no config.
        /// </summary>
        private static void Refresh(this DistInfo self, GameServerConfig config)
        {
            if (config != null && self.Name != config.Name)
            {
                self.Name = config.Name;
            }
        }

        public static void Awake(this LoginServerComponent self)
        {
            RedisConfig redisConfig = App.Redis["Login"];
            // The executor's size follows the Login Redis pool, less 6; a pool of 32 gives 26.
            self.Executor = new CorExecutor(redisConfig.GetPoolSize() - 6);
            self.Load(true);
        }

        /// <summary>
        /// Reload for dists that already exist. Stored data is applied only to dists found in
        /// self.Dists, and keys that are not numbers make int.Parse throw.
        /// </summary>
        private static async ETTask LoadDists(this LoginServerComponent self, string[] list)
        {
            var keys = await Redis.GetDists(list);
            foreach (var kv in keys)
            {
                if (kv.Value != null)
                {
                    DistInfo dist = self.GetDist(int.Parse(kv.Key));
                    if (dist != null) dist.Refresh(kv.Value);
                }
            }

            var regis = await Redis.LOGIN.GetMultiHashAsync(REGISTER_KEY, list);
            for (int i = 0; i < list.Length; i++)
            {
                int dist0 = int.Parse(list[i]);
                if (int.TryParse(regis[i], out int rei))
                {
                    self.SetRegister(dist0, rei);
                }
                // Every listed dist turns syncable, even if it has no stored count.
                self.GetDist(dist0)?.SetSyncable();
            }

            InnerCommand.Post(App.Config.LoginServer.EnumerateDists(list), IMSGID.MSG_L2G_SERVER_READY, DData.Empty);
        }

        /// <summary>
        /// Saves only once the dist reports more than 30 dirty changes (31 is the first that
        /// triggers), so a burst of small changes does not write to Redis each time.
        /// </summary>
        private static void OnDistInfoDirty(this LoginServerComponent self, DistInfo dist)
        {
            if (dist.DirtyTimes > 30)
            {
                self.Save();
            }
        }

        private static void Save(this LoginServerComponent self)
        {
            // Fire and forget: the caller does not wait, and errors are logged inside SaveAsync.
            self.SaveAsync().Coroutine();
        }

        /// <summary>
        /// The shared Cache is cleared first and then filled with the export of each dirty,
        /// syncable dist, keyed by its Index. Redis errors are logged and not rethrown, and no call
        /// is made when nothing changed.
        /// </summary>
        private static async ETVoid SaveAsync(this LoginServerComponent self)
        {
            self.Cache.Clear();
            foreach (DistInfo dist in self.Dists.Values)
            {
                if (dist.IsDirty && dist.IsSyncable())
                {
                    self.Cache.Set(dist.Index, dist.Export());
                }
            }
            try
            {
                if (self.Cache.Count > 0)
                {
                    await Redis.SaveDists(self.Cache);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// A report for an unknown dist, or for dist 0 when the field is missing, changes nothing.
        /// State and time are each updated only when present, so a partial report leaves the other
        /// field as it was.
        /// </summary>
        public static async ETTask MSG_G2L_REPORT_STATE(this LoginServerComponent self, DData args)
        {
            int dist = args.QueryInt("dist", 0);
            var distInfo = self.GetDist(dist);
            if (distInfo != null)
            {
                if (args.ContainsKey("state"))
                {
                    distInfo.State = args.QueryInt("state", 0);
                }
                if (args.ContainsKey("time"))
                {
                    distInfo.OpenTime = args.QueryInt("time", 0);
                }

                GameServerConfig config = App.Config.LoginServer.GetDist(dist);
                if (config != null)
                {
                    App.GetSession(config.InnerIPPort);
                }
            }

            await ETTask.CompletedTask;
        }

        /// <summary>
        /// Returns null when the account may play the dist, or an error code. The chat ban is
        /// copied into the user data first, so registered and new accounts both carry it.
        /// </summary>
        public static async ETTask<string> SyncLocalAccount(this LoginServerComponent self, string account, int distId, DData user)
        {
            var chat = WhiteListComponent.Instance.GetBlackChat(account);
            if (chat != null)
            {
                user.Set("b_chat", chat.Reason);
                user.Set("b_chatt", chat.Time);
            }

            // A hash entry for the dist means the account was registered before, even if it has no
            // role yet (the Lua script writes an empty value), so no new registration is counted.
            var result = await Redis.LOGIN.ContainsHashEntryAsync(account, distId.ToString());
            if (result)
            {
                return null;
            }

            return await self.TryRegisterAsync(account, distId);
        }

        /// <summary>
        /// Returns null on success. The checks run in order: dist missing, registration off, dist
        /// disabled, then dist full. White-listed accounts skip the disabled and full checks here
        /// and the limit in the Lua script.
        /// </summary>
        private static async ETTask<string> TryRegisterAsync(this LoginServerComponent self, string account, int distId)
        {
            var dist = self.GetDist(distId);
            if (dist == null)
            {
                return "Server_Dist_Lost";
            }

            if (VER.DisableRegister)
            {
                return "Server_Disable_Register";
            }

            int ignore = WhiteListComponent.Instance.IsWhiteUser(account) ? 1 : 0;
            if (dist.Disable && ignore == 0)
            {
                return "Server_Dist_Disable";
            }

            // A cheap local pre-check. The Lua script then checks the limit again against the
            // count stored in Redis.
            if (dist.GetRegister() >= dist.Limit && ignore == 0)
            {
                return "Server_Dist_Full";
            }

            try
            {
                // Raised for the span of the script call and lowered in finally, on success, on a
                // full dist and on an exception alike.
                dist.AddRegister(1);
                var value = await Redis.LOGIN.SafeEvalAsIntAsync("RedisLua_LoginRegister", new[] { REGISTER_KEY, account }, new[] { distId.ToString(), dist.Limit.ToString(), ignore.ToString() });
                // The script returns -1 when the new count would pass the limit. For example, with
                // limit 100 and 100 stored, count 101 is refused unless ignore is 1.
                if (value <= 0)
                {
                    return "Server_Dist_Full";
                }
                // The count returned from Redis replaces the local value, so concurrent
                // registrations from other callers are picked up.
                self.SetRegister(distId, (int)value);
                AddHistory(account, distId, DateMgr.Game.Now);
            }
            finally
            {
                dist.SubRegister(1);
            }
            return null;
        }

        /// <summary>
        /// Skips channel verification: the client proves itself with the ticket from an earlier
        /// login instead.
        /// </summary>
        public static async ETTask Reconnect(this LoginServerComponent self, string account, int distId, DData args, L2C_Login response, Action reply, Func<bool> isAlive)
        {
            Tracer.Login.Sample(account, "Reconnect" + self.Executor.Snapshot());
            // Reconnects for one account are serialised by this key. Login uses a separate prefix,
            // so its key differs.
            using (await self.Executor.Wait("Reconnect" + account))
            {
                // Checked after the wait, because the client may have dropped while queued. No
                // reply is sent then, since nobody is left to receive it.
                if (!isAlive())
                {
                    response.Message = "Server_Connect_Lost";
                    return;
                }
                Tracer.Login.Sample(account, self.Executor.Snapshot());
                await self.Dispatch(account, () => DoLogin(account, distId, args, response, reply, isAlive, true), "Reconnect", 60000);
            }
        }

        public static async ETTask Login(this LoginServerComponent self, string account, int distId, DData args, L2C_Login response, Action reply, Func<bool> isAlive)
        {
            Tracer.Login.Sample(account, "Login" + self.Executor.Snapshot());
            using (await self.Executor.Wait("Login" + account))
            {
                if (!isAlive())
                {
                    response.Message = "Server_Connect_Lost";
                    return;
                }
                Tracer.Login.Sample(account, self.Executor.Snapshot());
                await self.Dispatch(account, () => DoVerify(account, distId, args, response, reply, isAlive), "Login", 60000);
            }
        }

        /// <summary>
        /// Each failure sets response.Message and calls reply, except a dropped connection. Errors
        /// thrown here become Server_Error, and DoLogin runs only after every check has passed.
        /// </summary>
        private static async ETTask DoVerify(string account, int distId, DData args, L2C_Login response, Action reply, Func<bool> isAlive)
        {
            try
            {
                Tracer.Login.Sample(account, "DoVerify");
                if (!isAlive())
                {
                    response.Message = "Server_Connect_Lost";
                    return;
                }

                if (!ServerStateComponent.Instance.IsNormal)
                {
                    response.Message = "Server_Maintain";
                    reply();
                    return;
                }

                string channelCode = ChannelHelper.GetChannel(account);
                if (!ChannelComponent.Instance.IsEnable(channelCode))
                {
                    response.Message = "Server_Login_Bad_Channel";
                    reply();
                    return;
                }

                ILoginChannel channel = ChannelComponent.Instance.Get(channelCode);
                if (channel == null)
                {
                    response.Message = "Server_Login_Bad_Channel";
                    reply();
                    return;
                }

                // CheckLogin returns null when the channel accepts the login, which lets the ??=
                // below run registration only in that case.
                string result = await channel.CheckLogin(account, distId, args);
                Tracer.Login.Sample(account, "CheckLogin");
                // The channel's account is then registered on the dist (its chat ban copied into the user).
                result ??= await LoginServerComponent.Instance.SyncLocalAccount(account, distId, args.QueryData("_user"));
                if (result != null)
                {
                    response.Message = result;
                    reply();
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                response.Message = "Server_Error";
                reply();
                return;
            }

            // Called outside the try block, so DoLogin's own handler deals with its errors.
            await DoLogin(account, distId, args, response, reply, isAlive);
        }

        /// <summary>
        /// Builds the account update, asks the dist's game server to log the account in, and saves
        /// the update only if the game server succeeds. A failed game login therefore leaves the
        /// stored ticket unchanged.
        /// </summary>
        private static async ETTask DoLogin(string account, int distId, DData args, L2C_Login response, Action reply, Func<bool> isAlive, bool reconnect=false)
        {
            try
            {
                Tracer.Login.Sample(account, "DoLogin");
                if (!isAlive())
                {
                    response.Message = "Server_Connect_Lost";
                    return;
                }

                if (!ServerStateComponent.Instance.IsNormal)
                {
                    response.Message = "Server_Maintain";
                    reply();
                    return;
                }

                string deviceId = args.QueryString("_device");
                if (string.IsNullOrEmpty(deviceId))
                {
                    response.Message = "Data_Error";
                    reply();
                    return;
                }

                DData user = await Redis.LOGIN.LoadDDataAsync(account);
                Tracer.Login.Sample(account, "LoadAccount");

                DData updated = new DData();
                string ticket;
                if (!reconnect)
                {
                    // A new login replaces the ticket and device and starts a new expiry, which
                    // makes older tickets fail CheckTicket.
                    ticket = GenerateTicket();
                    updated.Set("ticket", ticket);
                    updated.Set("device", deviceId);
                    updated.Set("tickett", DateMgr.Game.Now+ TICKET_EXPIRE_PERIOD);
                }
                else
                {
                    // A reconnect keeps the same ticket and device and only pushes the expiry
                    // forward by TICKET_EXPIRE_PERIOD.
                    ticket = args.QueryString("_ticket");
                    if (!CheckTicket(ticket, deviceId, user))
                    {
                        response.Message = "User_Login_Bad_Ticket";
                        response.Error = 210002;
                        reply();
                        return;
                    }
                    updated.Set("tickett", DateMgr.Game.Now + TICKET_EXPIRE_PERIOD);
                }

                // Empty when the account has no role on this dist yet. That includes the empty
                // value written at registration, and in that case role creation data is sent
                // below.
                string role = user.QueryString(distId.ToString());
                long cookie = IdGenerater.GenerateId();
                DData response_user = new DData(8);
                response_user.Set("account", account);
                response_user.Set("guid", role);
                response_user.Set("dist", distId);
                response_user.Set("reconnect", reconnect);
                response_user.Set("cookie", cookie);
                response_user.Set("user", args.QueryData("_user"));
                response_user.Set("log", user);
                if (string.IsNullOrEmpty(role))
                {
                    var server_user = args.QueryData("_user");
                    var assistion = new DData(4);
                    assistion.Set("account", account);
                    assistion.Set("dist", distId);
                    assistion.Set("channel", server_user.Query("channelId"));
                    assistion.Set("appId", server_user.Query("appId"));
                    response_user.Set("role", assistion);
                }

                DData result = await InnerCommand.Send(distId, IMSGID.CMD_L2G_LOGIN_DIST, response_user);
                Tracer.Login.Sample(account, "LoginGame");
                if (!ErrType.IsSuccess(result))
                {
                    response.Message = ErrType.GetErrorDesc(result);
                    reply();
                    return;
                }
                // The role guid created by the game server is stored under the dist id, so later
                // logins find it.
                if (string.IsNullOrEmpty(role))
                {
                    role = result.QueryString("role");
                    updated.Set(distId.ToString(), role);
                }

                await Redis.LOGIN.SafeSaveDDataAsync(account, updated);
                Tracer.Login.Sample(account, "SaveAccount");
                if (!reconnect)
                {
                    AddHistory(account, distId, DateMgr.Game.Now);
                }

                // The client gets back the cookie from this login and the ticket, which it needs
                // later for Reconnect.
                DData user_ = new DData("cookie", cookie, "ticket", ticket);
                GameServerConfig config = GameServerConfigCategory.Instance.GetDist(distId);
                response.Address = config.OuterAddress;
                response.Data = user_.ToProtoBytes();
                reply();
            }
            catch (Exception e)
            {
                Log.Error(e);
                response.Message = "Server_Error";
                reply();
                return;
            }
        }

        private static string GenerateTicket()
        {
            // 8 random bytes read as a long and printed in hex. X2 only sets a minimum of two
            // digits, so the ticket has 2 to 16 uppercase hex digits.
            return BitConverter.ToInt64(RandomNumberGenerator.GetBytes(8), 0).ToString("X2");
        }

        /// <summary>
        /// A ticket passes only if the checksum of the client's ticket and device equals the
        /// checksum of the stored pair, and the stored expiry is not earlier than now. An expiry
        /// equal to now still passes.
        /// </summary>
        private static bool CheckTicket(string ticket, string deviceId, DData data)
        {
            string md5 = BuildTicketMD5(ticket, deviceId);
            string dmd5 = BuildTicketMD5(data.QueryString("ticket"), data.QueryString("device"));
            if (md5 != dmd5)
            {
                return false;
            }
            long time = data.QueryLong("tickett");
            if (time < DateMgr.Game.Now)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string BuildTicketMD5(string ticket, string device)
        {
            return Security.MakeChecksum(ticket, device);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void AddHistory(string account, int distId, long time)
        {
            // Fire and forget: records the time of the last entry into the dist in the account's
            // login history hash.
            Redis.DIST.SafeSaveDDataAsync(App.LOGIN_HISTORY(account), new DData(distId.ToString(), time)).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DelHistory(string account, int distId)
        {
            Redis.DIST.SafeRemoveHashAsync(App.LOGIN_HISTORY(account), distId.ToString()).Coroutine();
        }

        /// <summary>
        /// The role is saved and awaited before the history entry is added.
        /// </summary>
        private static async ETTask BindRoleAsync(string account, int distId, string guid)
        {
            await Redis.LOGIN.SaveDDataAsync(account, new DData(distId.ToString(), guid));
            AddHistory(account, distId, DateMgr.Game.Now);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void UnBindRole(string account, int distId)
        {
            // Both removals are fire and forget, so the caller returns before Redis has applied
            // them.
            Redis.LOGIN.SafeRemoveHashAsync(account, distId.ToString()).Coroutine();
            DelHistory(account, distId);
        }

        /// <summary>
        /// Returns 0 for an unknown dist.
        /// </summary>
        public static int GetRegistered(this LoginServerComponent self, int distId)
        {
            DistInfo dist = self.GetDist(distId);
            return dist != null ? dist.GetRegister() : 0;
        }

        public static async ETTask<DData> CMD_P2L_QUERY_ROLE_INFO(this LoginServerComponent self, DData args)
        {
            string account = args.QueryString("account");
            string dist = args.QueryString("dist");
            string guid = await Redis.LOGIN.GetHashAsync(account, dist);
            if (string.IsNullOrEmpty(guid))
            {
                return ResponseUtil.CommonError("未在该区组创建角色");
            }

            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(int.Parse(dist));
            if (config == null)
            {
                return ResponseUtil.CommonError("区组配置缺失");
            }
            // GetHashAsync returns the raw stored value, so it is deserialised before being sent
            // to the game server.
            guid = Redis.Deserialize<string>(guid);
            DData result = await InnerCommand.Send(config.InnerIPPort, IMSGID.CMD_L2G_QUERY_ROLE_INFO, new DData("role", guid));
            // The ban flag is added only to a successful result, and only for black-listed
            // accounts.
            if (ErrType.IsSuccess(result))
            {
                if (WhiteListComponent.Instance.IsBlackUser(account))
                {
                    result.Set("ban", true);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a DData keyed by dist id string, with one entry for each requested dist where
        /// the account has a role and the game server query succeeded. An unknown account returns
        /// an empty result.
        /// </summary>
        public static async ETTask<DData> CMD_D2L_QUERY_ROLES(this LoginServerComponent self, DData args)
        {
            string account = args.QueryString("account");
            var list = args.QueryIntList("list");
            DData roles = new DData();
            var user = await Redis.LOGIN.LoadDDataAsync(account);
            if (user != null)
            {
                // One query per dist with a role, all awaited together. Do adds each answer to
                // roles as it arrives.
                using (MultiTask multiTask = MultiTask.Create())
                {
                    foreach (int dist in list)
                    {
                        string role = user.QueryString(dist.ToString());
                        if (!string.IsNullOrEmpty(role))
                        {
                            multiTask.Add(Do(roles, dist, new DData("role", role)));
                        }
                    }
                    await multiTask.Run();
                }
            }
            return roles;
        }

        /// <summary>
        /// Passes the decoded JSON data to the login of the channel named by type and returns its
        /// answer as is.
        /// </summary>
        public static async ETTask<DData> CMD_D2L_LOGIN_USER(this LoginServerComponent self, DData args)
        {
            string type = args.QueryString("type");
            DData data = DData.RestoreJson(args.QueryString("data"));
            var channel = ChannelComponent.Instance.Get(type);
            if (channel == null)
            {
                return ResponseUtil.CommonError("Server_Login_Bad_Channel");
            }
            var result = await channel.Login(data);
            return result;
        }

        public static async ETTask<DData> CMD_G2L_UNBIND_ROLE(this LoginServerComponent self, string account, int distId, string role)
        {
            DistInfo dist = self.GetDist(distId);
            if (dist == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }

            var user = await Redis.LOGIN.LoadDDataAsync(account);
            if (user == null)
            {
                return ResponseUtil.CommonError("User_Login_Role_Not_Exist");
            }

            // The unbind goes ahead only if the given role is the one stored for the dist.
            if (role != user.QueryString(dist.Index))
            {
                return ResponseUtil.CommonError("User_Role_Not_Match");
            }

            UnBindRole(account, distId);
            LogBase<Log_RoleUnBind>.Create().Log(account, role, dist.DistId);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2L_BIND_ROLE(this LoginServerComponent self, string account, int distId, string role)
        {
            DistInfo dist = self.GetDist(distId);
            if (dist == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }

            if (string.IsNullOrEmpty(role) || string.IsNullOrEmpty(account))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Any existing entry for the dist blocks the bind, and a missing account is bound as
            // new.
            DData user = await Redis.LOGIN.LoadDDataAsync(account);
            if (user != null && user.ContainsKey(dist.Index))
            {
                return ResponseUtil.CommonError("User_Role_Regiested");
            }

            await BindRoleAsync(account, distId, role);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// The new account must have no entry for the dist, and the old account must hold exactly
        /// the given role.
        /// </summary>
        public static async ETTask<DData> CMD_G2L_TRANSFER_ROLE(this LoginServerComponent self, string account, string newAccount, int distId, string role)
        {
            DistInfo dist = self.GetDist(distId);
            if (dist == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }

            var user = await Redis.LOGIN.LoadDDataAsync(account);
            if (user == null || !user.ContainsKey(dist.Index))
            {
                return ResponseUtil.CommonError("User_Login_Role_Not_Exist");
            }

            if (role != user.QueryString(dist.Index))
            {
                return ResponseUtil.CommonError("User_Role_Not_Match");
            }

            var user2 = await Redis.LOGIN.LoadDDataAsync(newAccount);
            if (user2 != null && user2.ContainsKey(dist.Index))
            {
                return ResponseUtil.CommonError("User_Role_Regiested");
            }

            // The new binding is awaited before the old one is removed, so if the save throws, the
            // role stays with the old account.
            await BindRoleAsync(newAccount, distId, role);
            LogBase<Log_RoleTransfer>.Create().Log(account, newAccount, role, dist.DistId);
            UnBindRole(account, distId);

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Sends the block to every configured dist where the account has a role. Fields that are
        /// not numbers, such as the ticket fields, fail TryParse and are skipped. Dists with an
        /// empty role are skipped too.
        /// </summary>
        public static async ETTask BlockUser(this LoginServerComponent self, BlackUser user)
        {
            DData target = await Redis.LOGIN.LoadDDataAsync(user.Account);
            if (target != null)
            {
                DData p = new DData("user", user);
                LoginServerConfig config = App.Config.LoginServer;
                foreach (string key in target.Keys)
                {
                    if (int.TryParse(key, out int dist))
                    {
                        GameServerConfig dConfig = config.GetDist(dist);
                        if (dConfig != null)
                        {
                            string guid = target.QueryString(key);
                            if (!string.IsNullOrEmpty(guid))
                            {
                                p.Set("guid", guid);
                                InnerCommand.Post(dConfig.InnerIPPort, IMSGID.MSG_L2G_BLOCK_USER, p);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk over the account's dist fields as BlockUser, but sends a chat ban with the
        /// BlackChat data.
        /// </summary>
        public static async ETTask BanChat(this LoginServerComponent self, BlackChat user)
        {
            DData target = await Redis.LOGIN.LoadDDataAsync(user.Account);
            if (target != null)
            {
                DData p = new DData("user", user);
                LoginServerConfig config = App.Config.LoginServer;
                foreach (string key in target.Keys)
                {
                    if (int.TryParse(key, out int dist))
                    {
                        GameServerConfig dConfig = config.GetDist(dist);
                        if (dConfig != null)
                        {
                            string guid = target.QueryString(key);
                            if (!string.IsNullOrEmpty(guid))
                            {
                                p.Set("guid", guid);
                                InnerCommand.Post(dConfig.InnerIPPort, IMSGID.MSG_L2G_BAN_CHAT, p);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk over the account's dist fields, sending only the role guid so each game server
        /// lifts the chat ban.
        /// </summary>
        public static async ETTask UnBanChat(this LoginServerComponent self, string account)
        {
            DData target = await Redis.LOGIN.LoadDDataAsync(account);
            if (target != null)
            {
                LoginServerConfig config = App.Config.LoginServer;
                foreach (string key in target.Keys)
                {
                    if (int.TryParse(key, out int dist))
                    {
                        GameServerConfig dConfig = config.GetDist(dist);
                        if (dConfig != null)
                        {
                            string guid = target.QueryString(key);
                            if (!string.IsNullOrEmpty(guid))
                            {
                                InnerCommand.Post(dConfig.InnerIPPort, IMSGID.MSG_L2G_UNBAN_CHAT, new DData("guid", guid));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Admin registration: the account is registered on the dist unless it already has a role
        /// there, and then either binds the given guid or asks the game server to create a role.
        /// </summary>
        public static async ETTask<DData> GMRegister(this LoginServerComponent self, string account, int distId, string guid)
        {
            DData m_data = await Redis.LOGIN.LoadDDataAsync(account);
            if (m_data == null)
            {
                // The error code from TryRegisterAsync is not checked, so a full or disabled dist
                // does not stop this path.
                await self.TryRegisterAsync(account, distId);
            }
            else if (!m_data.ContainsKey(distId.ToString()))
            {
                await self.TryRegisterAsync(account, distId);
            }
            else
            {
                string lg = m_data.QueryString(distId.ToString());
                // An entry with an empty value (registered, no role) falls through and gets a role
                // below.
                if (!string.IsNullOrEmpty(lg))
                {
                    return ResponseUtil.CommonError($"账号已在区组{distId}注册，角色GUID为：{lg}");
                }
            }
            if (!string.IsNullOrEmpty(guid))
            {
                await Redis.LOGIN.SaveDDataAsync(account, new DData(distId.ToString(), guid));
                return ResponseUtil.Success;
            }
            DData data = new DData();
            data.Set("account", account);
            data.Set("dist", distId);
            DData result = await InnerCommand.Send(distId, IMSGID.CMD_L2G_CREATE_ROLE, data);
            if (!ErrType.IsSuccess(result))
            {
                return result;
            }

            await Redis.LOGIN.SaveDDataAsync(account, new DData(distId.ToString(), result.QueryString("role")));
            return result;
        }

        /// <summary>
        /// Adds the game server's answer under the dist id only when it succeeds. Failed dists are
        /// simply left out.
        /// </summary>
        internal static async ETTask Do(DData result, int dist, DData data)
        {
            DData sub = await InnerCommand.Send(dist, IMSGID.CMD_L2G_QUERY_LOGIN_ROLE, data);
            if (ErrType.IsSuccess(sub))
            {
                result.Set(dist.ToString(), sub);
            }
        }
    }
}
