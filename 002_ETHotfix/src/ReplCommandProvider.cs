/*
 * Exposes a set of server administration commands that each take arguments, act on a singleton
 * component or system of this server, and mostly report back through the execution context's
 * Print. Groups cover server state and opening, whitelist and version reloads, coroutine lock
 * inspection, player export and import, role-scoped actions, mail, chat and per-role Redis keys.
 * Most game-facing commands first call AssertG, so they throw on any process that is not a game
 * server before touching player data. The role helpers RUN and RUN2 share one pattern: resolve the
 * guid to a loaded player, print and stop if none is found, then hand a callback to the player's
 * own execution path. Several calls are started with Coroutine and not awaited, so their printed
 * confirmation only means the work was started.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MongoDB.Driver;
using ETModel;
using Log = ETModel.Log;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace ETHotfix
{
    public partial class ReplCommandProvider : AReplCommandProvider
    {
        private const int MaxLogFileCount = 100;
        private const int MaxLogLineCount = 200;
        private const int MaxLogScanBytes = 32 * 1024;
        private const int MaxLogFileFilterLength = 128;
        private const int MaxLogKeywordLength = 256;
        private const int MaxLogSearchMatchCount = 50;
        private const int MaxLogSearchContextLines = 3;
        private const int MaxLogSearchBytes = 16 * 1024 * 1024;
        private const int MaxLogSearchMilliseconds = 3000;
        private const int MaxLogSearchOutputBytes = 48 * 1024;
        private const int MaxLogSearchLineLength = 2048;
        private const int MaxLogSearchFileCount = 1000;
        private const int MergeBigWatermelonThemeConfigId = 3206;

        /// <summary>
        /// Overrides the base provider's name with a fixed string.
        /// </summary>
        public override string Name => "gm.";

        public async ETTask DebugHeroAttrPower(AReplCommandProvider.ExecutionContext context, string guid, int unitId)
        {
            // Going through RUN means this throws on non-game servers and prints a not-found
            // message when the guid loads no player; otherwise the callback only prints, inside
            // the player's run.
            await RUN(context, guid, role =>
            {
                context.Print("DebugHeroAttrPower requires SERVERDEBUG.");
            }, "DebugHeroAttrPower");
        }

        public async ETTask MergeZone(AReplCommandProvider.ExecutionContext context)
        {
            // The zone id is read once and reused, so both messages name the same zone even if the
            // config changes during the merge.
            CrossServerConfig localServerConfig = App.Config.CrossServer;
            context.Print($"战区 [{localServerConfig.Id}] 开始执行合并操作");

            // The closing message below is printed only if the merge completes without throwing.
            await ZoneMergeComponentSystem.Execute(SingleComponent<ZoneMergeComponent>.Instance);

            context.Print($"战区 [{localServerConfig.Id}] 结束执行合并操作");
        }

        #region 服务接口

        public ETTask Reload()
        {
            // Returns the system's task directly instead of awaiting it, so any failure surfaces
            // to whoever awaits Reload.
            return ServerStateComponentSystem.Reload(SingleComponent<ServerStateComponent>.Instance);
        }

        public ETTask Shutdown()
        {
            return ServerStateComponentSystem.Shutdown(SingleComponent<ServerStateComponent>.Instance);
        }

        public async ETTask SetState(AReplCommandProvider.ExecutionContext context, int state)
        {
            // The state is read back after SetState finishes, so the printed description is the
            // component's actual state, which need not equal the requested value.
            await SingleComponent<ServerStateComponent>.Instance.SetState(state);
            context.Print($"服务器[{App.Name}]状态@@{ServerState.GetDesc(SingleComponent<ServerStateComponent>.Instance.GetState())}");
        }

        public void GetState(AReplCommandProvider.ExecutionContext context)
        {
            context.Print($"{ServerState.GetDesc(SingleComponent<ServerStateComponent>.Instance.GetState())}");
        }

        public void GetSnapshot(AReplCommandProvider.ExecutionContext context)
        {
            var state = ServerState.GetDesc(SingleComponent<ServerStateComponent>.Instance.GetState());
            var time = DateMgr.Game.GetFormatTime("yyyy-MM-dd HH:mm:ss");
            // OpenTime is only meaningful on a game server; elsewhere the field is printed empty
            // so the pipe-separated line keeps the same four fields.
            var openTime = AppTypeHelper.Is(App.AppType, AppType.GameServer) ? DateMgr.Game.GetTimeDesc(App.OpenTime, "yyyyMMddHHmmss") : string.Empty;
            // Output is one line of "key=value" pairs separated by '|', e.g.
            // "ServerSnapshot|State=...|Time=...|OpenTime=".
            context.Print($"ServerSnapshot|State={state}|Time={time}|OpenTime={openTime}");
        }

        public ETTask Open(AReplCommandProvider.ExecutionContext context)
        {
            // Unlike Ready, this waits for the server to reach a normal state before switching;
            // see SetOpenState for the polling limits.
            return this.SetOpenState(context);
        }

        public ETTask Ready(AReplCommandProvider.ExecutionContext context)
        {
            // Sets state 2 immediately with no readiness wait.
            return this.SetState(context, 2);
        }

        public void SetWhitelist()
        {
            WhiteListComponent component = SingleComponent<WhiteListComponent>.Instance;
            // A server without a whitelist component silently does nothing.
            if (component == null)
            {
                return;
            }

            WhiteListSystem.Load(component);
        }

        public DData GetWhitelist()
        {
            WhiteListComponent component = SingleComponent<WhiteListComponent>.Instance;
            if (component == null)
            {
                // The whitelist getters below all return null when the component is absent, so
                // callers must treat null as "no whitelist on this server" rather than an empty
                // list.
                return null;
            }

            return WhiteListSystem.GetDetail(component);
        }

        public string GetWhiteIps()
        {
            WhiteListComponent component = SingleComponent<WhiteListComponent>.Instance;
            if (component == null)
            {
                return null;
            }

            return WhiteListSystem.GetWhiteIps(component);
        }

        public string GetBlackIps()
        {
            WhiteListComponent component = SingleComponent<WhiteListComponent>.Instance;
            if (component == null)
            {
                return null;
            }

            return WhiteListSystem.GetBlackIps(component);
        }

        public string GetWhiteUsers()
        {
            WhiteListComponent component = SingleComponent<WhiteListComponent>.Instance;
            if (component == null)
            {
                return null;
            }

            return WhiteListSystem.GetWhiteUsers(component);
        }

        public string GetBlackUsers()
        {
            WhiteListComponent component = SingleComponent<WhiteListComponent>.Instance;
            if (component == null)
            {
                return null;
            }

            return WhiteListSystem.GetBlackUsers(component);
        }

        public string GetBlackChats()
        {
            WhiteListComponent component = SingleComponent<WhiteListComponent>.Instance;
            if (component == null)
            {
                return null;
            }

            return WhiteListSystem.GetBlackChats(component);
        }

        public DData GetVersion()
        {
            // No null check here, unlike the whitelist getters; it relies on the version component
            // being present.
            return SingleComponent<VersionComponent>.Instance.Config;
        }

        public void SetVersion()
        {
            // SetVersion and ReloadVersion make the identical call.
            VersionComponentSystem.Load(SingleComponent<VersionComponent>.Instance);
        }

        public void ReloadCluster()
        {
            SingleComponent<ServerConfigComponent>.Instance.Reload();
        }

        public void ReloadVersion()
        {
            VersionComponentSystem.Load(SingleComponent<VersionComponent>.Instance);
        }
        #region Utils

        public string Now()
        {
            return DateMgr.Game.GetFormatTime("yyyy-MM-dd HH:mm:ss");
        }

        public long Time(string desc)
        {
            // Parses a 14-digit string laid out as year, month, day, hour, minute and second into
            // the game clock's numeric time.
            return DateMgr.Game.GetTime(desc, "yyyyMMddHHmmss");
        }

        public string Time(long time, string format = "yyyy-MM-dd HH:mm:ss")
        {
            // This public overload defaults to the readable "yyyy-MM-dd HH:mm:ss" layout, while
            // FormatTime defaults to the compact 14-digit layout used by Time(string).
            return FormatTime(time, format);
        }

        protected string FormatTime(long time, string format = "yyyyMMddHHmmss")
        {
            return DateMgr.Game.GetTimeDesc(time, format);
        }

        public void Top(AReplCommandProvider.ExecutionContext context)
        {
            // Prints the queue totals of four lock types on one line so contention in any of them
            // can be compared at a glance.
            context.Print($"DB:{GetTop(CoroutineLockType.DB)} || Account:{GetTop(CoroutineLockType.Account)} || " +
            	$"Login:{GetTop(CoroutineLockType.Login)} || Player:{GetTop(CoroutineLockType.Player)}");
        }

        protected int GetTop(CoroutineLockType type)
        {
            CoroutineLockQueueType queueType = SingleEntity<CoroutineLockComponent>.Instance.Get(type);
            // Total belongs to the whole lock type, not to one key's queue.
            return queueType.Total;
        }

        public void PeekPlayerLock(AReplCommandProvider.ExecutionContext context, string guid)
        {
            // Player lock queues are keyed by the guid converted with UID(), so the same
            // conversion must be used here as where the lock was taken.
            CoroutineLockQueue queue = GetLock(CoroutineLockType.Player, guid.UID());
            if (queue == null)
            {
                context.Print($"玩家({guid})操作队列为空");
                return;
            }
            // Peek shows only the operation at the head of the queue, which is the one currently
            // holding the lock.
            context.Print($"玩家({guid})当前执行操作为：{queue.Peek()}");
        }

        public void ListPlayerLock(AReplCommandProvider.ExecutionContext context, string guid)
        {
            CoroutineLockQueue queue = GetLock(CoroutineLockType.Player, guid.UID());
            if (queue == null)
            {
                context.Print($"玩家({guid})操作队列为空");
                return;
            }
            context.Print($"玩家({guid})操作队列为：");
            // A snapshot array is taken first so printing does not iterate the live queue.
            var result = queue.ToArray();
            foreach (var item in result)
            {
                context.Print($"{item}");
            }
        }

        public void ReleasePlayerLock(AReplCommandProvider.ExecutionContext context, string guid)
        {
            CoroutineLockQueue queue = GetLock(CoroutineLockType.Player, guid.UID());
            if (queue != null) 
            {
                // Release is followed by Notify so a waiter can proceed; if no queue exists
                // nothing is printed at all, unlike Peek and List which report an empty queue.
                queue.Release(true);
                queue.Notify();
                context.Print($"玩家({guid})操作队列已唤醒");
            }
        }

        public void PeekLoginLock(AReplCommandProvider.ExecutionContext context, string account)
        {
            // Login queues are keyed by the account string's hash code, widened from int to long,
            // so two accounts with the same hash share one queue here.
            CoroutineLockQueue queue = GetLock(CoroutineLockType.Login, account.GetHashCode());
            if (queue == null)
            {
                context.Print($"玩家({account})登录队列为空");
                return;
            }
            context.Print($"玩家({account})当前执行登录为：{queue.Peek()}");
        }

        public void ListLoginLock(AReplCommandProvider.ExecutionContext context, string account)
        {
            CoroutineLockQueue queue = GetLock(CoroutineLockType.Login, account.GetHashCode());
            if (queue == null)
            {
                context.Print($"玩家({account})登录队列为空");
                return;
            }
            context.Print($"玩家({account})登录队列为：");
            var result = queue.ToArray();
            foreach (var item in result)
            {
                context.Print($"{item}");
            }
        }

        public void ReleaseLoginLock(AReplCommandProvider.ExecutionContext context,string account)
        {
            CoroutineLockQueue queue = GetLock(CoroutineLockType.Login, account.GetHashCode());
            if(queue != null)
            {
                queue.Release(true);
                queue.Notify();
                context.Print($"玩家({account})登录队列已唤醒");
            }
        }

        /// <summary>
        /// Returns null when the type has no queue for this key; every caller treats null as an
        /// empty queue.
        /// </summary>
        protected virtual CoroutineLockQueue GetLock(CoroutineLockType type, long key) 
        {
            CoroutineLockQueueType queueType = SingleEntity<CoroutineLockComponent>.Instance.Get(type);
            if (queueType.TryGetValue(key, out var queue))
            {
                return queue;
            }
            return null;
        }

        #endregion

        public void ReloadConfig()
        {
            // Resources are initialized before the config component loads, so the reloaded configs
            // read the refreshed resources.
            ServerResources.Initialize();
            ConfigComponentHelper.Load(SingleComponent<ConfigComponent>.Instance);
            // Gift codes are reloaded only on processes whose type passes the AllServer check; the
            // version reload afterwards runs on every process.
            if (AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                GiftCodeComponentSystem.Load(SingleComponent<GiftCodeComponent>.Instance);
            }
            VersionComponentSystem.Load(SingleComponent<VersionComponent>.Instance);
        }

        #endregion

        #region 游戏操作

        protected void AssertM()
        {
            if (!AppTypeHelper.Is(App.AppType, AppType.ManagerServer)) 
            {
                // The exception message is just the required server type, which is what the caller
                // sees when a command runs on the wrong process.
                throw new InvalidOperationException("ManagerServer");
            }
        }

        /// <summary>
        /// Guards game-only commands: it throws before any player, name or mail data is touched.
        /// </summary>
        protected void AssertG()
        {
            if (!AppTypeHelper.Is(App.AppType, AppType.GameServer)) 
            {
                throw new InvalidOperationException("GameServer");
            }
        }

        protected async ETTask SetOpenState(AReplCommandProvider.ExecutionContext context)
        {
            // Counts failed readiness checks; together with the one-second wait it bounds the
            // loop.
            int times = 0;
            for (; ; )
            {
                int state = SingleComponent<ServerStateComponent>.Instance.GetState();
                // As soon as the state is normal the server is switched to state 1 and the loop
                // ends.
                if (ServerState.IsNormal(state))
                {
                    await this.SetState(context, 1);
                    break;
                }

                // The counter is incremented before the test, so there are nine state checks and
                // eight one-second waits before the timeout message, roughly eight seconds in
                // total.
                if (++times > 8)
                {
                    context.Print($"等待服务器[{App.Name}]就绪超时!!!");
                    break;
                }

                context.Print($"等待服务器[{App.Name}@{ServerState.GetDesc(SingleComponent<ServerStateComponent>.Instance.GetState())}]就绪{times}");
                // A false result from WaitAsync is treated as cancellation and ends the loop
                // without setting the state.
                if (await TimerComponent.Instance.WaitAsync(1000))
                {
                    continue;
                }

                context.Print($"设置服务器[{App.Name}@{ServerState.GetDesc(SingleComponent<ServerStateComponent>.Instance.GetState())}]对外状态已取消!!!");
                break;
            }
        }

        public void Total(AReplCommandProvider.ExecutionContext context)
        {
            AssertG();
            // Prints connected sessions over loaded players, e.g. "3/10" means ten players are in
            // memory and three have a session.
            context.Print($"游戏服[{App.DistId}]当前用户：{SingleComponent<PlayerSessionComponent>.Instance.Count}/{SingleComponent<PlayerComponent>.Instance.Count}");
        }

        public void Detail(AReplCommandProvider.ExecutionContext context)
        {
            // Calling Total first also runs its AssertG check and prints the counts as a header.
            this.Total(context);
            Player[] result = SingleComponent<PlayerComponent>.Instance.GetAll();
            foreach (var item in result)
            {
                // Each player's line reads guid, name, profile ip, profile address and whether the
                // player is connected.
                context.Print($"[{item.Guid}-{item.Name}-{item.Role.Profile.Ip}-{item.Role.Profile.Address}-active:{item.IsConnected}]");
            }
        }

        public int GetGameRegistered()
        {
            AssertG();
            return GameWorld.I.Misc.TotalRegister;
        }

        public string GetOpenTime()
        {
            AssertG();
            return DateMgr.Game.GetTimeDesc(App.OpenTime, "yyyyMMddHHmmss");
        }

        public void Disable(AReplCommandProvider.ExecutionContext context, int msgId)
        {
            // The int id is cast to ushort; outside 0 to 65535 it wraps in an unchecked context,
            // e.g. 65538 becomes 2, and that wrapped id is the one disabled and named.
            SingleComponent<CommandComponent>.Instance.Disable((ushort)msgId);
            context.Print($"指令({RoleCommandSystem.GetName(SingleComponent<CommandComponent>.Instance, (ushort)msgId)})已屏蔽");
        }

        public void Enable(AReplCommandProvider.ExecutionContext context, int msgId)
        {
            // Restore takes the same ushort cast as Disable, so the id must match the one that was
            // disabled.
            SingleComponent<CommandComponent>.Instance.Restore((ushort)msgId);
            context.Print($"指令({RoleCommandSystem.GetName(SingleComponent<CommandComponent>.Instance, (ushort)msgId)})已启用");
        }

        public ETTask<string> GetNameByGuid(string guid)
        {
            this.AssertG();

            return NameComponentSystem.GetNameByGuid(SingleComponent<NameComponent>.Instance, guid);
        }

        public ETTask<string> GetGuidByName(string name)
        {
            this.AssertG();

            return NameComponentSystem.GetGuidByName(SingleComponent<NameComponent>.Instance, name);
        }

        public void Kickout(string guid, string prompt)
        {
            AssertG();
            // Started with Coroutine and not awaited, so the command returns before the kick
            // completes and its failures are not reported here.
            LoginComponentSystem.Kickout(SingleComponent<LoginComponent>.Instance, guid.UID(), prompt, false).Coroutine();
        }

        public void Kickout(string prompt = null)
        {
            this.AssertG();

            // Each session's player is kicked by its ActorId, each as a separate unawaited
            // coroutine.
            foreach (var session in SingleComponent<PlayerSessionComponent>.Instance.GetAll())
            {
                LoginComponentSystem.Kickout(SingleComponent<LoginComponent>.Instance, session.Player.ActorId, prompt, false).Coroutine();
            }
        }

        #endregion

        #region 游戏接口

        /// <summary>
        /// 添加虚拟货币
        /// </summary>
        public async ETTask AddFakeMoney(AReplCommandProvider.ExecutionContext context, string guid, int amount, string name)
        {
            AssertG();

            // The name is optional; when given it must match the stored name for this guid
            // exactly, which guards against sending currency to the wrong role.
            if (!string.IsNullOrEmpty(name))
            {
                string roleName = await GetNameByGuid(guid);
                if (roleName != name)
                {
                    context.Print($"The name of {guid}/{roleName} not match the target {name}");
                    return;
                }
            }

            // The amount is delivered as a push message named "PushFakeMoney" with a single "num"
            // field; "success" only means the push was issued.
            SingleComponent<PlayerComponent>.Instance.Push(guid, "PushFakeMoney", new DData("num", amount));
            context.Print("success");
        }

        public void SetFirstChargeVersion(AReplCommandProvider.ExecutionContext context, string timeDesc)
        {
            // An empty or null description uses the current game time; otherwise the 14-digit
            // layout is parsed.
            int time = string.IsNullOrEmpty(timeDesc) ? DateMgr.Game.Now : DateMgr.Game.GetTime(timeDesc, "yyyyMMddHHmmss");
            ChargeComponentSystem.SetFirstChargeVersion(SingleComponent<ChargeComponent>.Instance, time);
        }

        public async ETTask ExportRole(AReplCommandProvider.ExecutionContext context, string guid)
        {
            AssertG();

            string fileName = await PlayerComponentSystem.ExportRole(SingleComponent<PlayerComponent>.Instance, guid);
            context.Print(fileName);
        }

        /// <summary>
        /// 根据角色名称备份角色数据
        /// </summary>
        public async ETTask ExportRoleByName(AReplCommandProvider.ExecutionContext context, string name)
        {
            AssertG();
            // The name is resolved to a guid first; an empty result stops before any export is
            // attempted.
            string guid = await NameComponentSystem.GetGuidByName(SingleComponent<NameComponent>.Instance, name);
            if (string.IsNullOrEmpty(guid))
            {
                context.Print($"Can't find player of name {name}");
                return;
            }
            string fileName = await PlayerComponentSystem.ExportRole(SingleComponent<PlayerComponent>.Instance, guid);
            context.Print(fileName);
        }

        public async ETTask ExportRoleCos(AReplCommandProvider.ExecutionContext context, string guid)
        {
            AssertG();

            string fileName = await PlayerComponentSystem.ExportRoleCos(SingleComponent<PlayerComponent>.Instance, guid);
            context.Print(fileName);
        }

        public async ETTask ImportRole(AReplCommandProvider.ExecutionContext context, string guid, string fileName)
        {
            AssertG();
            
            // The system's result string is printed as is.
            string result = await PlayerComponentSystem.ImportRole(SingleComponent<PlayerComponent>.Instance, guid, fileName);
            context.Print(result);
        }

        public async ETTask ImportRoleCos(AReplCommandProvider.ExecutionContext context, string guid, string fromGuid, string prompt = null)
        {
            AssertG();

            string result = await PlayerComponentSystem.ImportRoleCos(SingleComponent<PlayerComponent>.Instance, guid, fromGuid, prompt);
            context.Print(result);
        }

        protected async ETTask RUN(AReplCommandProvider.ExecutionContext context, string guid, Action<Role> action, string actionName = "RUN")
        {
            AssertG();

            // GetOrLoad can bring an offline player into memory by the guid's UID; a null result
            // means no such player.
            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(guid.UID());
            if (player == null)
            {
                context.Print($"Can't find player of {guid}");
                return;
            }

            // The action runs through PlayerSystem.Run under actionName, which callers use to
            // label the operation.
            await PlayerSystem.Run(player, action, actionName);
        }

        protected async ETTask RUN(AReplCommandProvider.ExecutionContext context, string guid, Func<Role, ETTask> action, string actionName = "RUN")
        {
            AssertG();

            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(guid.UID());
            if (player == null)
            {
                context.Print($"Can't find player of {guid}");
                return;
            }

            await PlayerSystem.Run(player, action, actionName);
        }

        protected ETTask RUN2(AReplCommandProvider.ExecutionContext context, string guid, Action<Role> action, string actionName = "RUN2")
        {
            // Wraps the synchronous action in an async lambda so both RUN2 overloads share the
            // dispatch and cleanup path below.
            return this.RUN2(context, guid, async role => { action(role); }, actionName);
        }

        protected async ETTask RUN2(AReplCommandProvider.ExecutionContext context, string guid, Func<Role, ETTask> action, string actionName = "RUN2")
        {
            AssertG();

            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(guid.UID());
            if (player == null)
            {
                context.Print($"Can't find player of {guid}");
                return;
            }

            try
            {
                // Unlike RUN, this goes through the player component's Dispatch, passing the
                // action name and 10000 as the last argument.
                await SingleComponent<PlayerComponent>.Instance.Dispatch(player, role => action(role), actionName, 10000);
            }
            finally
            {
                // Runs in finally so the player is handed to RecycleIfInactive whether Dispatch
                // succeeds or throws, keeping a player loaded only for this command from staying
                // in memory.
                player.RecycleIfInactive(true);
            }
        }

        public void Horn(string content)
        {
            AssertG();
            // Sends the content as a server-wide horn with 0 and null as its other arguments.
            SingleComponent<PlayerComponent>.Instance.ServerHorn(0, null, content);
        }
        #endregion

        #region 全服邮件附件

        public void DisableMail(AReplCommandProvider.ExecutionContext context)
        {
            // Toggles a fixed group of four message ids together; each prints its own confirmation
            // line.
            Disable(context, 2202);
            Disable(context, 2203);
            Disable(context, 2205);
            Disable(context, 2206);
        }

        public void EnableMail(AReplCommandProvider.ExecutionContext context)
        {
            Enable(context, 2202);
            Enable(context, 2203);
            Enable(context, 2205);
            Enable(context, 2206);
        }

        public void SendMail(AReplCommandProvider.ExecutionContext context, int id)
        {
            AssertG();

            // A missing mail config id prints a message and sends nothing.
            MailConfig config = MailConfigCategory.Instance.Get(id);
            if (config == null)
            {
                context.Print($"没有编号为{id}的{nameof(MailConfig)}配置");
                return;
            }

            // The everyone write is started and not awaited, so "发送成功" is printed before the write
            // finishes.
            MailComponentSystem.WriteEveryoneAsync(SingleEntity<MailComponent>.Instance, config.Export()).Coroutine();
            context.Print("发送成功");
        }

        public void SendMail(AReplCommandProvider.ExecutionContext context, string guid, int id)
        {
            AssertG();

            MailConfig config = MailConfigCategory.Instance.Get(id);
            if (config == null)
            {
                context.Print($"没有编号为{id}的{nameof(MailConfig)}配置");
                return;
            }

            MailComponentSystem.WriteMail(SingleEntity<MailComponent>.Instance, guid, config.Export(), true);
            context.Print("发送成功");
        }

        public void SendMail(AReplCommandProvider.ExecutionContext context, string[] guids, int id)
        {
            AssertG();

            MailConfig config = MailConfigCategory.Instance.Get(id);
            if (config == null)
            {
                context.Print($"没有编号为{id}的{nameof(MailConfig)}配置");
                return;
            }

            // The array is cast to IList<string> to select the multi-recipient overload of
            // WriteMail.
            MailComponentSystem.WriteMail(SingleEntity<MailComponent>.Instance, (IList<string>)guids, config.Export(), true);
            context.Print("发送成功");
        }

        public void SendEveryone(string title, string content, int[] bonusList = null, bool checkRoleCreated = true)
        {
            // Without a bonus list the mail has no attachments; otherwise the ids are converted by
            // BonusInfos.ToBonus and attached under a fixed sender name.
            if (bonusList == null)
            {
                Mail.Everyone build1 = Mail.Everyone.Create(title, content).SetType(9).KeepSendTime();
                if (checkRoleCreated)
                {
                    // CheckRoleCreated is applied only when asked for, and it defaults to true.
                    build1.CheckRoleCreated();
                }
                MailComponentSystem.Post(build1);
            }
            else
            {
                DData[] attachments = BonusInfos.ToBonus(bonusList);
                Mail.Everyone build2 = Mail.Everyone.Create(title, content).SetType(9)
                    .SetAttach(attachments, "管理员").KeepSendTime();
                if (checkRoleCreated)
                {
                    build2.CheckRoleCreated();
                }
                MailComponentSystem.Post(build2);
            }
        }

        public void SendPersonal(string guid, string title, string content, int[] bonusList = null)
        {
            if (bonusList == null)
            {
                // Same type 9 as everyone-mail, but sent to a single guid and without KeepSendTime
                // or the created-role check.
                MailComponentSystem.Post(Mail.Personal.Create(title, content).SetType(9), guid);
            }
            else
            {
                DData[] attachments = BonusInfos.ToBonus(bonusList);
                MailComponentSystem.Post(Mail.Personal.Create(title, content).SetType(9)
                    .SetAttach(attachments, "管理员"), guid);
            }
        }

        public void SendPersonal(string[] guids, string title, string content, int[] bonusList = null)
        {
            if (bonusList == null)
            {
                // The array is cast to IList<string> to reach the multi-recipient Post overload.
                MailComponentSystem.Post(Mail.Personal.Create(title, content).SetType(9), (IList<string>)guids);
            }
            else
            {
                DData[] attachments = BonusInfos.ToBonus(bonusList);
                MailComponentSystem.Post(Mail.Personal.Create(title, content).SetType(9).SetAttach(attachments, "管理员"), (IList<string>)guids);
            }
        }

        /// <summary>
        /// 读取指定区服的系统邮件
        /// </summary>
        public ETTask ReadSystemMail(AReplCommandProvider.ExecutionContext context, long fromVersion = 0)
        {
            // System mail is stored under the fixed role key "sysrole", shared by all the System
            // mail helpers here.
            return ReadMail(context, "sysrole", fromVersion);
        }

        public async ETTask ReadMail(AReplCommandProvider.ExecutionContext context, string role, long fromVersion = 0)
        {
            // Reads entries after fromVersion; the header reports the requested version and the
            // version returned.
            RedisMailData mail = await MailComponentSystem.ReadRangeAsync(SingleEntity<MailComponent>.Instance, role, fromVersion);
            context.Print($"[{App.Name}-{App.DistId}-{role}] 读取邮件数据({fromVersion}-{mail.Version})：");
            // A null data set prints only the header line.
            if (mail.Datas == null)
            {
                return;
            }
            var keys = mail.Datas.Keys.ToArray();
            // Keys are sorted by their value parsed as ulong, so every key must be numeric or
            // ulong.Parse throws and nothing is printed after the header.
            SortHelper.SortQ(keys, v => ulong.Parse(v), true);
            var datas = mail.Datas;
            foreach (var key in keys)
            {
                // Entries are printed one per line as "key=> value" in the sorted key order.
                context.Print($"{key}=> {datas[key]}");
            }
        }

        public ETTask DeleteSystemMail(AReplCommandProvider.ExecutionContext context, string index)
        {
            return DeleteMail(context, "sysrole", index);
        }

        public async ETTask DeleteMail(AReplCommandProvider.ExecutionContext context, string role, string index)
        {
            // The confirmation is printed after the delete completes, but it does not check
            // whether the index existed.
            await MailComponentSystem.DeleteMailAsync(SingleEntity<MailComponent>.Instance, role, index);
            context.Print($"[{App.Name}-{App.DistId}-{role}] 删除邮件数据({index})");            
        }

        public ETTask DeleteSystemMail(AReplCommandProvider.ExecutionContext context, string[] mails)
        {
            return DeleteMail(context, "sysrole", mails);
        }

        public async ETTask DeleteMail(AReplCommandProvider.ExecutionContext context, string role, string[] mails)
        {
            await MailComponentSystem.DeleteMailAsync(SingleEntity<MailComponent>.Instance, role, mails);
            // The list of removed indices is echoed joined by commas.
            context.Print($"[{App.Name}-{App.DistId}-{role}] 删除邮件数据({string.Join(',', mails)})");
        }

        public ETTask DeleteSystemMailByTitle(AReplCommandProvider.ExecutionContext context, string title)
        {
            return DeleteMailByTitle(context, "sysrole", title);
        }

        public async ETTask DeleteMailByTitle(AReplCommandProvider.ExecutionContext context, string role, string title)
        {
            // The count returned by the title delete is printed so zero shows that no mail had
            // that title.
            int total = await MailComponentSystem.DeleteMailByTitleAsync(SingleEntity<MailComponent>.Instance, role, title);
            context.Print($"[{App.Name}-{App.DistId}-{role}] 删除标题为 {title} 的邮件数据，共{total}封");
        }

        public ETTask ClearSystemMail(AReplCommandProvider.ExecutionContext context)
        {
            return ClearMail(context, "sysrole");
        }

        public async ETTask ClearMail(AReplCommandProvider.ExecutionContext context, string role)
        {
            // Clears every mail stored under the given role key.
            await MailComponentSystem.ClearAsync(SingleEntity<MailComponent>.Instance, role);
            context.Print($"[{App.Name}-{App.DistId}-{role}] 清除邮件数据");
        }

        #endregion

        #region Chat

        public void ClearChat(AReplCommandProvider.ExecutionContext context)
        {
            ChatComponentSystem.Clear(SingleComponent<ChatComponent>.Instance);
            context.Print($"[{App.Name}-{App.DistId}] 清空所有聊天数据");
        }

        public void ClearChatChannel(AReplCommandProvider.ExecutionContext context, int channel)
        {
            // Clears one channel only; ClearChatType narrows further to one type within that
            // channel.
            ChatComponentSystem.Clear(SingleComponent<ChatComponent>.Instance, channel);
            context.Print($"[{App.Name}-{App.DistId}] 清空聊天频道[{channel}]数据");
        }

        public void ClearChatType(AReplCommandProvider.ExecutionContext context, int channel, int type)
        {
            ChatComponentSystem.Clear(SingleComponent<ChatComponent>.Instance, channel, type);
            context.Print($"[{App.Name}-{App.DistId}] 清空聊天频道[{channel}-{type}]数据");
        }

        /// <summary>
        /// 清除指定玩家聊天
        /// </summary>
        public void ClearChatRole(AReplCommandProvider.ExecutionContext context, string guid)
        {
            // Removes the chat data of a single guid without touching other roles.
            ChatComponentSystem.Remove(SingleComponent<ChatComponent>.Instance, guid);
            context.Print($"[{App.Name}-{App.DistId}] 清空指定玩家{guid}的聊天数据");
        }

        #endregion

        public async ETTask RemoveAllRoleKey(AReplCommandProvider.ExecutionContext context, string key)
        {
            // Doubled braces print a literal "{guid}" in the message instead of interpolating a
            // value.
            context.Print($"[{App.Name}-{App.DistId}] 开始删除所有玩家的 {{guid}}:{key} 数据");
            int count = 0,total = 0;
            // A null guid list leaves both counters at zero, so the final message reads "(0/0)".
            string[] guids = await NameComponentSystem.GetAllRoleGuids(SingleComponent<NameComponent>.Instance);
            if (guids != null)
            {
                total = guids.Length;
                foreach (var guid in guids)
                {
                    // Keys are removed one at a time and awaited in sequence, so a large role
                    // count makes this command run long; count only includes removals that
                    // returned true.
                    bool result = await Redis.USER.RemoveKeyAsync(RedisConst.GenerateKey(guid, key));
                    if (result)
                    {
                        count++;
                    }
                }
            }
            context.Print($"[{App.Name}-{App.DistId}] 完成删除所有玩家的 {{guid}}:{key} 数据({count}/{total})");
        }

        public async ETTask RemoveRoleKey(AReplCommandProvider.ExecutionContext context, string guid, string key)
        {
            // The Redis key is built the same way as in RemoveAllRoleKey, so both commands target
            // the same per-role entry.
            string redisKey = RedisConst.GenerateKey(guid, key);
            bool result = await Redis.USER.RemoveKeyAsync(redisKey);
            // A false result is reported as failure, which includes the case where the key did not
            // exist.
            if (result)
            {
                context.Print($"[{App.Name}-{App.DistId}] 删除玩家数据 {redisKey} 成功");
            }
            else
            {
                context.Print($"[{App.Name}-{App.DistId}] 删除玩家数据 {redisKey} 失败");
            }
        }
    }
}
