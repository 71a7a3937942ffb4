/*
 * A GM command for the camp war that works at three levels. Handle runs on the caller's server: it
 * resets or clears local state, starts auto join, or copies the caller's guid into args and
 * forwards them with SendArea. ProcessArea runs on the area side and applies those forwarded ops
 * through the AreaCampWarServiceProxy found by service id. CampWarAutoJoin sends ranked guids to
 * every zone with PostZoneDists. ProcessDist then lets each server log in its own players and join
 * them.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class campwar_oper: IGMCommand
    {
        // 自动报名默认取排行前400人
        private const int AutoJoinDefaultCount = 400;

        /// <summary>
        /// The "type" query picks the branch, and an unknown type returns an error that echoes the
        /// raw value.
        /// </summary>
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            var type = args.QueryString("type");
            switch (type)
            {
                case "reset":
                {
                    // The local play service 81 is reset first. The same args, still with type
                    // "reset", are then forwarded so ProcessArea's reset branch clears the area
                    // side too, and the area's reply becomes the result.
                    await PlayServiceSystem.ResetAsync(SingleComponent<PlayServiceComponent>.Instance, 81);
                    var result = await DebugComponentSystem.SendArea(SingleComponent<DebugComponent>.Instance, 81, "campwar_oper", args);
                    return result;
                }
                case "clearcache":
                {
                    await PlayServiceSystem.ResetAsync(SingleComponent<PlayServiceComponent>.Instance, 81);//清除余烬纷争服务缓存
                    // Unlike reset, this branch forwards nothing. It only resets local service 81
                    // and clears chat channel 6.
                    ChatComponentSystem.Clear(SingleComponent<ChatComponent>.Instance, 6);
                    return ResponseUtil.Success;
                }
                case "autojoin":
                {
                    // A missing num falls back to 400, and CampWarAutoJoin also turns non-positive
                    // values into 400, so num=0 or num=-5 both request 400.
                    var result = await CampWarAutoJoin(args.QueryInt("num", AutoJoinDefaultCount));
                    return result;
                }
                case "allowofflinedispatch":
                case "allowonlinedispatch":
                {
                    // These ops, and the four attack ops below, fail with CampWar_NotAssigned
                    // before any area call when the caller isn't assigned. The last case group
                    // skips this check.
                    if (player.Role.CampWarInfo.IsAssigned() == false)
                    {
                        return ResponseUtil.CommonError("CampWar_NotAssigned");
                    }
                    
                    // The guid is always set to the calling player's, replacing any guid already
                    // in args, and ProcessArea reads it as the target member.
                    args.SetString("guid", player.Guid);
                    var result = await DebugComponentSystem.SendArea(SingleComponent<DebugComponent>.Instance, 81, "campwar_oper", args);
                    return result;
                }
                case "factionattack":
                case "decisivefocus":
                case "focusattack":
                case "factioncontest":
                {
                    if (player.Role.CampWarInfo.IsAssigned() == false)
                    {
                        return ResponseUtil.CommonError("CampWar_NotAssigned");
                    }
                    
                    args.SetString("guid", player.Guid);
                    var result = await DebugComponentSystem.SendArea(SingleComponent<DebugComponent>.Instance, 81, "campwar_oper", args);
                    return result;
                }
                case "allcontest":
                case "addattacktoken":
                case "addmovetoken":
                case "allattack":
                {
                    args.SetString("guid", player.Guid);
                    var result = await DebugComponentSystem.SendArea(SingleComponent<DebugComponent>.Instance, 81, "campwar_oper", args);
                    return result;
                }
                default:
                    return ResponseUtil.CommonError($"未支持余烬纷争GM操作：{args.Query("type")}");
            }
        }
        
        /// <summary>
        /// 战区自动报名(GM中心)
        /// 取战区战力排行榜(type=1001)前num名(默认400)，分发到各区服，各区服按玩家伪ID适配当前区服，当前区服的玩家在本服尝试登录并触发报名
        /// </summary>
        internal static async ETTask<DData> CampWarAutoJoin(int count)
        {
            // Example: count 50 queries 50 records, while count 0 or -1 queries 400.
            int qty = count > 0 ? count : AutoJoinDefaultCount;

            // 读取战区战力排行榜(type=1001)前num名玩家
            var records = await Api.Rank.QueryTopRecordsAsync(1001, qty, 0);
            // A null or empty rank stops here, so nothing is distributed.
            if (records == null || records.Length == 0)
            {
                return ResponseUtil.CommonError("战区战力排行暂无玩家");
            }

            List<string> guids = new List<string>(records.Length);
            foreach (var record in records)
            {
                // Records with an empty Guid are dropped, so 400 records with 3 empty guids yield
                // 397 guids. If every guid is empty, the check below returns an error.
                if (string.IsNullOrEmpty(record.Guid))
                {
                    continue;
                }
                guids.Add(record.Guid);
            }

            if (guids.Count == 0)
            {
                return ResponseUtil.CommonError("战区战力排行暂无有效玩家");
            }

            // 分发到各区服，由各区服按玩家伪ID适配当前区服后尝试登录并报名
            DData dist = new DData("type", "autojoin_dist", "roles", guids.ToArray());
            // The post isn't awaited, so Success only means the list was sent. Per-player outcomes
            // appear only in each server's logs.
            DebugComponentSystem.PostZoneDists(SingleComponent<DebugComponent>.Instance, "campwar_oper", dist);

            // The logged target count and valid count can differ because empty guids are dropped.
            Log.EventYellow($"余烬纷争自动报名GM指令已分发，目标排行人数：{qty}，有效玩家数：{guids.Count}");
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 战区自动报名（分服区服处理）
        /// 各区服收到分发后，只处理自己区服的玩家：筛选伪ID在本区服的玩家，在本服尝试登录，
        /// 登录成功后触发报名流程（JoinAsync），报名失败只记录日志
        /// </summary>
        private async ETTask CampWarAutoJoinDist(string[] guids)
        {
            if (guids == null || guids.Length == 0)
            {
                return;
            }

            // One service proxy is fetched before the loop and shared by every player's join
            // callback.
            var proxy = PlayServiceSystem.GetHandler<CampWarServiceProxy>(SingleComponent<PlayServiceComponent>.Instance, 81);
            int count = 0;
            foreach (var guid in guids)
            {
                // 适配当前区服：通过玩家伪ID(GUID)解析其所属区服，只处理属于本区服的玩家
                long uid = RadixHelper.UID(guid);
                int appId = RadixHelper.AppId(uid);
                if (appId != App.AppId)
                {
                    continue;
                }

                // Failures are contained per player. A false result logs a warning and an
                // exception logs an error, and both let the loop go on. count only grows when
                // LoginAndRun returns true.
                try
                {
                    bool ok = await PlayerComponentSystem.LoginAndRun(SingleComponent<PlayerComponent>.Instance, 
                        guid, role => CampWarAutoJoinRole(role, proxy), "CampWarAutoJoinRole");
                    if (!ok)
                    {
                        Log.Warning($"余烬纷争自动报名加载玩家失败，玩家：{guid}");
                        continue;
                    }
                    count++;
                }
                catch (Exception e)
                {
                    Log.Error($"余烬纷争自动报名处理玩家异常，玩家：{guid}，异常：{e}");
                }
            }

            // The logged count includes only this server's successful logins, not players skipped
            // for belonging to another app.
            Log.EventYellow($"余烬纷争自动报名GM指令本服处理完成，区服：{App.DistId}，处理玩家数：{count}");
        }

        /// <summary>
        /// 在玩家登录态执行报名，报名失败只记录日志
        /// </summary>
        private static async ETTask CampWarAutoJoinRole(Role role, CampWarServiceProxy proxy)
        {
            // The role's season data is cleared before JoinAsync runs.
            role.CampWarInfo.ClearSeasonData();

            // Join is called with empty args and false. A failed join only logs and returns
            // without throwing, so it never reaches the catch in CampWarAutoJoinDist.
            var result = await proxy.JoinAsync(role, new DData(), false);
            if (ErrType.IsSuccess(result) == false)
            {
                Log.Warning($"余烬纷争自动报名失败，玩家：{role.Guid}，结果：{result}");
                return;
            }
        }
        
        /// <summary>
        /// Handles the payload from PostZoneDists, and only autojoin_dist is supported. Its "roles"
        /// array goes to CampWarAutoJoinDist, and Success is returned once that loop finishes.
        /// </summary>
        public override async ETTask<DData> ProcessDist(DData args)
        {
            var type = args.QueryString("type");
            switch (type)
            {
                case "autojoin_dist":
                {
                    await CampWarAutoJoinDist(args.QueryStringArray("roles", false));
                    return ResponseUtil.Success;
                }
                default:
                    return ResponseUtil.CommonError($"未支持余烬纷争分服GM操作：{args.Query("type")}");
            }
        }
        
        /// <summary>
        /// Every op except reset needs the area camp war proxy for service.Id, and a missing proxy
        /// returns an error instead of throwing.
        /// </summary>
        public override async ETTask<DData> ProcessArea(PlayServiceConfig service, DData args)
        {
            var type = args.QueryString("type");
            switch (type)
            {
                case "reset":
                {
                    await PlayServiceSystem.ResetAsync(SingleComponent<AreaPlayServiceComponent>.Instance, 81);
                    return ResponseUtil.Success;
                }
                case "allowofflinedispatch":
                case "allowonlinedispatch":
                {
                    var proxy = PlayServiceSystem.GetProxy<AreaCampWarServiceProxy>(SingleComponent<AreaPlayServiceComponent>.Instance, service.Id);
                    if (proxy == null)
                    {
                        return ResponseUtil.CommonError("余烬纷争区域服务不存在");
                    }

                    // The guid from Handle and num are passed on, and the last flag is true only
                    // for allowonlinedispatch.
                    proxy.AllowDispatchMembers(args.QueryString("guid"), args.QueryInt("num"), type == "allowonlinedispatch");
                    return ResponseUtil.Success;
                }
                case "addattacktoken":
                case "addmovetoken":
                {
                    var proxy = PlayServiceSystem.GetProxy<AreaCampWarServiceProxy>(SingleComponent<AreaPlayServiceComponent>.Instance, service.Id);
                    if (proxy == null)
                    {
                        return ResponseUtil.CommonError("余烬纷争区域服务不存在");
                    }

                    // The flag is true for addattacktoken and false for addmovetoken, and the
                    // proxy's own result is returned as is.
                    return proxy.AddMemberTokens(args.QueryString("guid"), args.QueryInt("num"), type == "addattacktoken");
                }
                case "factioncontest":
                case "factionattack":
                case "decisivefocus":
                case "allattack":
                case "focusattack":
                case "allcontest":
                {
                    var proxy = PlayServiceSystem.GetProxy<AreaCampWarServiceProxy>(SingleComponent<AreaPlayServiceComponent>.Instance, service.Id);
                    if (proxy == null)
                    {
                        return ResponseUtil.CommonError("余烬纷争区域服务不存在");
                    }

                    // The four flags after city come from type. Allattack sets only the first.
                    // Focusattack sets only the second, and decisivefocus only the third.
                    // Factioncontest sets only the fourth, allcontest sets the first and fourth,
                    // and factionattack leaves all four false.
                    return proxy.StartGMAttack(args.QueryString("guid"), args.QueryInt("city"),
                        type == "allattack" || type == "allcontest", type == "focusattack", type == "decisivefocus",
                        type == "factioncontest" || type == "allcontest");
                }
                default:
                    return ResponseUtil.CommonError($"未支持余烬纷争区域GM操作：{args.Query("type")}");
            }
        }
    }
}
