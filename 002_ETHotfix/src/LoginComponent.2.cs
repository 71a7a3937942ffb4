/*
 * Game-server side of login and account management. A login server first registers a
 * LoginParameter through CMD_L2G_LOGIN_DIST, which creates a role when no guid is given. The
 * client's C2G_Login then goes through TryLoginAsync, which serializes attempts per account. Login
 * checks server state, client version and that parameter, then hands DoLogin to
 * PlayerComponent.Dispatch under the player's actor id. DoLogin loads the player, replaces any
 * existing session, replies with role and time data, runs enter-world processing and saves the
 * role. Kick, block and account bind/transfer commands go to the player's session or to the login
 * server as numbered inner commands.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class LoginComponentAwakeSystem : AwakeSystem<LoginComponent>
    {
        public override void Awake(LoginComponent self)
        {
            LoginComponentSystem.Awake(self);
        }
    }

    public static class LoginComponentSystem
    {
        public static void Awake(this LoginComponent self)
        {
            var config = App.Redis["User"];
            // The executor is sized from the User Redis config's pool size. Its keyed waits
            // serialize role creation and logins.
            self.Executor = new CorExecutor(config.GetPoolSize());
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_L2G_CREATE_ROLE(this LoginComponent self, DData args)
        {
            long actorId = IdGenerater.GenerateId();
            await RoleSystem.CreateRole(actorId, args);
            return new DData("role", RadixHelper.UID(actorId));
        }

        /// <summary>
        /// 登陆服创建角色
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_L2G_LOGIN_DIST(this LoginComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            if (string.IsNullOrEmpty(guid))
            {
                long actorId = IdGenerater.GenerateId();
                // Waiting on a key built from the account serializes concurrent role creation for
                // the same account.
                using (await self.Executor.Wait($"{nameof(RoleSystem.CreateRole)}{args.Query("account")}"))
                {
                    await RoleSystem.CreateRole(actorId, args.QueryData("role"));
                }

                guid = RadixHelper.UID(actorId);
                // The raw role payload is swapped for the new guid before the arguments are
                // stored, so the LoginParameter carries a guid on both branches.
                args.Remove("role");
                args.Set("guid", guid);
                self.Add(new LoginParameter(args), 60000);
                return new DData("role", guid);
            }
            else
            {
                self.Add(new LoginParameter(args), 60000);
                return ResponseUtil.Success;
            }
        }

        /// <summary>
        /// 解邦角色
        /// </summary>
        public static async ETTask<DData> CMD_G2L_UNBIND_ROLE(this LoginComponent self, Role role)
        {
            DData data = new DData("account", role.SerProfile.Account, "dist", role.Figure.DistId, "role", role.Guid);
            DData result = await InnerCommand.Send(AppType.Login, 4012, data);
            return result;
        }

        public static async ETTask<DData> CMD_ACCOUNT_BIND(this LoginComponent self, Role role, DData args)
        {
            var account = args.QueryString("account");
            if (string.IsNullOrEmpty(account)) return ResponseUtil.CommonError("User_Wrong_UserId");
            ChannelHelper.FormatAccount(account, App.Options.Channel);
            DData data = new DData("account", account, "role", role.Guid, "dist", role.Figure.DistId);
            DData result = await InnerCommand.Send(AppType.Login, 4013, data);
            return result;
        }

        public static async ETTask<DData> CMD_ACCOUNT_UNBINDTRANSFER(this LoginComponent self, Role role, DData args)
        {
            var account = args.QueryString("account");
            if (string.IsNullOrEmpty(account) ||
                string.IsNullOrEmpty(role.Player.Account)) return ResponseUtil.CommonError("User_Wrong_UserId");
            ChannelHelper.FormatAccount(account, App.Options.Channel);
            //解邦原帐号
            DData data =
                new DData("account", account, "dist", args.QueryInt("dist"), "role", args.QueryString("role"));
            DData result = await InnerCommand.Send(AppType.Login, 4012, data);
            // Stops at the first failure: if unbinding fails nothing is bound, and if binding
            // fails the local account is left as it was.
            if (!ErrType.IsSuccess(result)) return result;
            //邦定
            DData data2 = new DData("account", role.Player.Account, "target", account, "role", role.Guid, "dist",
                role.Figure.DistId);
            DData result2 = await InnerCommand.Send(AppType.Login, 4014, data2);
            if (!ErrType.IsSuccess(result2)) return result2;
            role.SerProfile.Account = account;
            return ResponseUtil.Success;
        }
        
        public static async ETTask<DData> CMD_ACCOUNT_TRANSFER(this LoginComponent self, Role role, DData args)
        {
            var account = args.QueryString("account");
            var oldAccount = role.Player.Account;
            // The player's current account is preferred, with the saved profile account as
            // fallback. A transfer to the same account is refused.
            if (string.IsNullOrEmpty(oldAccount)) oldAccount = role.SerProfile.Account;
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(oldAccount))
                return ResponseUtil.CommonError("User_Wrong_UserId");
            if (account == oldAccount) return ResponseUtil.CommonError("User_Bind_Binded");
            ChannelHelper.FormatAccount(account, App.Options.Channel);
            DData data = new DData("account", oldAccount, "target", account, "role", role.Guid, "dist",
                role.Figure.DistId);
            DData result = await InnerCommand.Send(AppType.Login, 4014, data);
            if (!ErrType.IsSuccess(result)) return result;
            // The profile account is updated only after the login server reports success.
            role.SerProfile.Account = account;
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_L2G_QUERY_ROLE_INFO(this LoginComponent self, DData args)
        {
            string guid = args.QueryString("role");
            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            // A null result from GetOrLoad is reported as a missing role.
            if (player == null) return ResponseUtil.CommonError("角色不存在");
            Role role = player.Role;
            DData result = new DData(5);
            result.Set("role", guid);
            result.Set("name", role.Name);
            result.Set("channel", role.SerProfile.Channel);
            result.Set("appId", role.SerProfile.AppId);
            result.Set("ban", role.SerProfile.IsBlockLogin);
            return result;
        }
        
        public static async ETTask<DData> CMD_L2G_QUERY_LOGIN_ROLE(this LoginComponent self, DData args)
        {
            string guid = args.QueryString("role");
            //从缓存服撷取
            var dd = await Api.Figure.GetAsync(guid);
            // Reads the cached figure record instead of loading the player, and maps its short
            // keys (n, lv, mpw and so on) to readable field names.
            if (dd == null) return ResponseUtil.CommonError("User_Player_Not_Found");
            DData result = new DData(8);
            result.Set("id", guid);
            result.Set("name", dd.Query("n"));
            result.Set("icon", dd.Query("ic"));
            result.Set("level", dd.Query("lv"));
            result.Set("head", dd.Query("hf"));
            result.Set("title", dd.Query("tl"));
            result.Set("power", dd.Query("mpw"));
            result.Set("dist", dd.Query("dist"));
            return result;
        }

        public static async ETTask MSG_A2G_REPLACE_LOGIN(this LoginComponent self, DData args)
        {
            await self.Kickout(args.QueryLong("uid"), "User_Login_Replace");
        }

        public static async ETTask MSG_A2G_ADDICTION_KICKOUT(this LoginComponent self, DData args)
        {
            await self.Kickout(args.QueryLong("uid"), args.QueryString("msg"));
        }

        public static async ETTask MSG_L2G_BLOCK_USER(this LoginComponent self, DData args)
        {
            long actorId = RadixHelper.UID(args.QueryString("guid"));
            // Blocking runs through PlayerComponent.Dispatch under the player's actor id, the same
            // path DoLogin is dispatched on.
            await SingleComponent<PlayerComponent>.Instance.Dispatch(actorId,
                () => { return DoBlockUser(self, actorId, args); }, nameof(MSG_L2G_BLOCK_USER));
        }

        static async ETTask DoBlockUser(this LoginComponent self, long actorId, DData args)
        {
            Player player = SingleComponent<PlayerComponent>.Instance.Get(actorId);
            // If Get returns no player, nothing is updated and no one is kicked.
            if (player != null)
            {
                var user = player.User;
                if (user != null)
                {
                    var blackUser = args.Query<BlackUser>("user");
                    user.BlockTime = blackUser.Time;
                    user.BlockTips = blackUser.Reason;
                }

                await self.DoKickout(actorId, "User_Login_Blocked");
            }
        }

        public static async ETTask Kickout(this LoginComponent self, long actorId, string prompt = null,
            bool relogin = false)
        {
            // The kick itself runs through Dispatch under the actor id, like logins and blocks.
            await SingleComponent<PlayerComponent>.Instance.Dispatch(actorId,
                () => { return DoKickout(self, actorId, prompt, relogin); }, nameof(Kickout));
        }

        public static async ETTask Kickout(this LoginComponent self, string guid, string prompt = null,
            bool relogin = false)
        {
            // An empty guid is ignored rather than converted to an actor id.
            if (string.IsNullOrEmpty(guid)) return;
            await self.Kickout(RadixHelper.UID(guid), prompt, relogin);
        }

        static async ETTask DoKickout(this LoginComponent self, long actorId, string prompt, bool relogin = false)
        {
            PlayerSession session = SingleComponent<PlayerSessionComponent>.Instance.Get(actorId);
            // Without a current session there is nothing to kick.
            if (session != null)
            {
                await session.Kickout(prompt, relogin);
            }
        }

        public static async ETTask TryLoginAsync(this LoginComponent self, Session session, C2G_Login request,
            G2C_Login response, Action reply, long cookie)
        {
            Tracer.Login.Sample(request.Account, "Login" + self.Executor.Snapshot());
            // Logins for the same account run one at a time. The wait is traced before and after
            // with executor snapshots.
            using (await self.Executor.Wait("Login" + request.Account))
            {
                // cookie is the session's InstanceId when the request arrived. If it differs now,
                // the connection went away while queued, so no reply is sent.
                if (session.InstanceId != cookie)
                {
                    response.Message = "Server_Connect_Lost";
                    Tracer.Login.Trace(request.Account, "客户端连接已断开0");
                    return;
                }

                Tracer.Login.Sample(request.Account, self.Executor.Snapshot());
                await self.Login(session, request, response, reply, cookie);
            }
        }

        static async ETTask Login(this LoginComponent self, Session session, C2G_Login request,
            G2C_Login response, Action reply, long cookie)
        {
            // Each pre-check sets a message key, replies and stops without touching the player.
            if (!SingleComponent<ServerStateComponent>.Instance.IsNormal)
            {
                response.Message = "Server_Maintain";
                reply();
                return;
            }

            if (!SingleComponent<VersionComponent>.Instance.CheckLogin(request.Version, request.Client))
            {
                Tracer.Login.Trace(request.Account, $"验证版本失败，客户端版本为{request.Version}");
                response.Message = "Server_Version_Update";
                reply();
                return;
            }

            LoginParameter parameter = self.Get(request.Key);
            // The login key must match a parameter registered earlier by CMD_L2G_LOGIN_DIST for
            // the same account.
            if (parameter == null || parameter.Account != request.Account)
            {
                Tracer.Login.Trace(request.Account, $"验证登录参数失败");
                response.Message = "Server_Dist_CheckFailed";
                reply();
                return;
            }

            parameter.ClientType = request.Client;

            await SingleComponent<PlayerComponent>.Instance.Dispatch(parameter.ActorId,
                () => { return DoLogin(self, cookie, session, request, response, parameter, reply); },
                nameof(Login));
        }

        static async ETTask DoLogin(this LoginComponent self, long sessionId, Session session, C2G_Login request,
            G2C_Login response, LoginParameter parameter, Action reply)
        {
            try
            {
                Tracer.Login.Sample(request.Account, "Dispatch");
                Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(parameter.ActorId);
                if (player == null)
                {
                    Tracer.Login.Trace(request.Account, $"角色{parameter.Guid}不存在");
                    response.Message = "User_Login_Role_Not_Exist";
                    reply();
                    return;
                }

                Tracer.Login.Sample(request.Account, "Load");
                //验证账号是否被屏蔽
                if (player.Role.SerProfile.IsBlockLogin)
                {
                    response.Message = "User_Role_Blocked";
                    reply();
                    return;
                }

                bool replaced = false;
                PlayerSession exist = SingleComponent<PlayerSessionComponent>.Instance.Get(player.ActorId);
                // An existing session for this actor is replaced first. replaced is kept so
                // playerSession.Login can treat this as a relogin.
                if (exist != null)
                {
                    replaced = true;
                    await exist.Replace();
                    Tracer.Login.Sample(request.Account, "Replace");
                }

                // Replacing and loading take time, so the connection is checked again. If it is
                // gone no reply is sent.
                if (sessionId != session.InstanceId)
                {
                    Tracer.Login.Trace(request.Account, "客户端连接已断开");
                    response.Message = "Server_Connect_Lost";
                    return;
                }

                // Maintenance is checked again because it may have started during the awaits
                // above.
                if (!SingleComponent<ServerStateComponent>.Instance.IsNormal)
                {
                    Tracer.Login.Trace(request.Account, "服务器进入维护状态");
                    response.Message = "Server_Maintain";
                    reply();
                    return;
                }

                PlayerSession playerSession = ComponentFactory.Create<PlayerSession, Player, Session, LoginParameter>(player, session, parameter);
                player.Login(parameter.BuildUser());
                Tracer.Login.Trace(request.Account, "准备登录");
                Role role = player.Role;

                DData data = new DData();
                data.Set("uid", player.ActorId);
                // The role's guid, by which the client names its role (its actor id is the guid's number).
                data.Set("guid", player.Guid);
                data.Set("role", role.ExportToDbase());
                data.Set("user", parameter.User);
                //服务器时间信息
                data.Set("_t_now", DateMgr.Game.GetRealMillisecond()); //unix时间戳
                data.Set("_t_zone", DateMgr.Game.ZoneOffset);
                data.Set("_t_scale", DateMgr.Game.TimeScale);
                data.Set("_t_scale_start", DateMgr.Game.StartTimeOfScale);
                data.Set("_t_shift", DateMgr.Game.ShiftTimeValue);
                // The reply goes out before enter-world processing, so the client has its role
                // data even if later steps fail. Their outcome arrives afterwards as messages 4
                // and 3.
                response.Data = data.ToProtoBytes();
                reply();
                Tracer.Login.Sample(request.Account, "Reply");
                Tracer.Login.Trace(request.Account, "成功登录，即将进入游戏");

                //数据加载正常且成功登录后，开始转换数据库压入缓存服
                bool success = true;
                try
                {
                    player.BeginProcess();
                    //重新登录
                    playerSession.Login(replaced);
                    await SingleComponent<PlayerComponent>.Instance.ProcessPush(role);
                    Tracer.Login.Sample(request.Account, "ProcessPush");

                    await AsyncEvent.EnterWorld.Publish(role);
                    Tracer.Login.Sample(request.Account, "EnterWorld");
                    Tracer.Login.Trace(request.Account, "({0}-{1})成功进入游戏", player.Guid, role.Name);
                }
                catch (Exception e)
                {
                    // The failure is only logged and reported as succ=false in message 3. The
                    // finally block still flushes, sends updates, loads legion and world, and
                    // saves.
                    success = false;
                    Log.Error($"Enter world fail of player({player.Guid}-{role.Name}) with exception:{e}");
                }
                finally
                {
                    DData args = new DData();
                    //最后统一进行属性刷新
                    role.FlushDirtyAction();
                    // EndProcess closes what BeginProcess opened. Any DData it returns is sent
                    // under _extra.
                    DData[] privates = player.EndProcess();
                    //有额外的执行
                    if (privates != null && privates.Length > 0)
                    {
                        args.Set("_extra", privates);
                    }

                    args.Set("_update", role.ExportToUpdate());
                    //通知最后的道具获得来源
                    role.ExportBonus();
                    //设置最终战力
                    role.ExportPower(args, role.Team.TotalPower.Power);
                    //登陆成功 发送数据通知客户端进入游戏
                    player.SendMessage(4, args);

                    //发送军团信息
                    role.LoadLegion();

                    //订阅当前所在的世界
                    role.LoadWorld();
                    //发送用于通知进入游戏中的消息
                    player.SendMessage(3, new DData("succ", success));
                    Tracer.Login.Sample(request.Account, "EndProcess");

                    Tracer.Login.Trace(request.Account, "({0}-{1})成功进入游戏2", role.Guid, role.Name);
                    //登录成功后，将有可能不同步的角色数据保存
                    try
                    {
                        // Save errors are caught here so they don't reach the outer catch, which
                        // would call reply() a second time.
                        await role.FlushAsync();
                        Tracer.Login.Trace(request.Account, "({0}-{1})成功保存数据", role.Guid, role.Name);
                        Tracer.Login.Sample(request.Account, "FlushAsync");
                    }
                    catch (Exception e)
                    {
                        Log.Error($"Save fail when login of player({role.Guid}-{role.Name}) with exception:{e}");
                    }
                }
            }
            catch (Exception e)
            {
                // Failures not handled by the inner blocks end here as Server_Error with a reply.
                response.Message = "Server_Error";
                reply();
                Log.Error($"Login fail with exception: {e}");
            }
        }
    }
}
