using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public partial class ReplCommandProvider : AReplCommandProvider
    {
        public void DebugLegionMember(ExecutionContext context, string[] arr)
        {
            AssertG();
            for (int i = 0; i < arr.Length; i++)
            {
                string guid = arr[i];
                Legion legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, guid);
                List<string> list = new List<string>();
                if (legion != null)
                {

                    foreach (LegionMember item in legion.Members.Values)
                    {
                        list.Add(item.Guid);
                    }
                    context.Print("军团ID:" + legion.Guid + "   成员列表:" + string.Join(",", list));
                }
                else
                {
                    context.Print("军团不存在，guid:" + guid);
                }
            }
        }

        public async ETVoid SendPushNotification(ExecutionContext context, string guid, string title, string content)
        {
            await RUN(context, guid, (r =>
            {
                pushNotification(context, r, title, content);
            }), nameof(SendPushNotification));
        }

        public async ETTask GMDestinyArenaCupSeasonBegin(ExecutionContext context)
        {
            if (SingleComponent<ZoneDestinyArenaCupComponent>.Instance == null)
            {
                context.Print("铁域模拟战组件不存在");
                return;
            }
            string result = await ZoneDestinyArenaCupComponentSystem.GMDestinyArenaCupSeasonBegin(SingleComponent<ZoneDestinyArenaCupComponent>.Instance);
            context.Print(result);
        }

        public async ETTask GMDestinyArenaTimerRepair(ExecutionContext context)
        {
            if (SingleComponent<ZoneDestinyArenaComponent>.Instance == null)
            {
                context.Print("铁域争锋组件不存在");
                return;
            }
            string result = await ZoneDestinyArenaComponentSystem.GMDestinyArenaTimerRepair(SingleComponent<ZoneDestinyArenaComponent>.Instance);
            context.Print(result);
        }


        public async ETTask TakeOffEngramForgeTeam(ExecutionContext context, string guid, int teamId)
        {
            if (teamId <= 0)
            {
                context.Print($"队伍ID无效：{teamId}");
                return;
            }
            await RUN(context, guid, (r =>
            {
                unloadEngramTeam(context, r, teamId);
            }), nameof(TakeOffEngramForgeTeam));
        }

        /// <summary>
        /// 外部输入的是 RoleTeamConfig.Id，而铁卫锻造队伍内部以 RoleTeamConfig.Type 作为 TeamId 保存。
        /// 这里直接转换配置，避免把配置 Id 或枚举名误写成实际队伍枚举。
        /// </summary>
        /// <param name="teamId">RoleTeamConfig.Id</param>
        private static TeamType ConvertToEngramForgeTeamType(int teamId)
        {
            var teamConfig = RoleTeamConfigCategory.Instance.GetConfig(teamId);
            if (teamConfig == null)
            {
                return (TeamType)teamId;
            }
            return TeamConfig.GetTeamType(teamId);
        }

        /// <summary>
        /// 打印当前服务器当前神陨赛季归属的服务器ID，仅需要一台打印即可。
        /// </summary>
        public void GMLogGodFallService(ExecutionContext context)
        {
            AssertG();
            int distId = App.DistId;
            long startTime = AreaGodFallConfig.GetSeasonStartTime();
            string startTimeStr = DateMgr.Game.GetTimeDesc(startTime, "yyyyMMddHHmmss");
            var crossConfig = App.GameServerConfig.GetZoneServer(startTime);
            int crossId = crossConfig.AppId;
            int firstId = crossConfig.MainDistConfig?.DistId ?? 0;
            int serviceId = AreaGodFallConfig.GetService(distId, firstId, GameWorld.I);
            int task = GameWorld.I.Zone.GetZoneLastDays(startTime);

            string msg = $"服务器ID:{distId}，神陨链接大区ID:{serviceId}，跨服ID:{crossId}，神陨赛季开始时间:{startTimeStr}/{startTime}，首服ID:{firstId}，神陨开始时尾服开启天数:{task}";
            context.Print(msg);
        }

        /// <summary>
        /// 移除神陨匹配队列信息，属于修复代码异常的产物，不建议长期使用。
        /// 如果服务器匹配队列异常，可以尝试使用。
        /// </summary>
        /// <param name="guid">对应角色Guid</param>
        public async ETTask GMRemoveGodFallMember(ExecutionContext context, string guid)
        {
            if (SingleComponent<AreaPlayServiceComponent>.Instance == null)
            {
                return;
            }

            foreach (var proxy in SingleComponent<AreaPlayServiceComponent>.Instance.Proxys.Values)
            {
                if (proxy is AreaGodFallServiceProxy godProxy)
                {
                    string result = await godProxy.RemoveMember(guid);
                    if (!string.IsNullOrEmpty(result))
                    {
                        context.Print(result);
                    }
                }
            }
        }

        public async ETTask ResetLadder(ExecutionContext context)
        {
            await LadderComponentSystem.Unload(LadderComponent.Instance);
            await Api.Rank.DropAsync(9, 0);
            await Redis.COMMON.RemoveKeyAsync(LadderComponent.Instance.HASH_KEY);
            await Redis.COMMON.RemoveKeyAsync(LadderComponent.Instance.TEAM_HASH_KEY);
            await LadderComponentSystem.Init(LadderComponent.Instance);
            var data = await Redis.COMMON.LoadDDataAsync(LadderComponent.Instance.TEAM_HASH_KEY);
            Log.Error(data.ToString());
            context.Print("重置竞技场成功");

        }

        /// <summary>
        /// 修复特军猎手无人机等级到前置天赋
        /// </summary>
        public async ETTask FixRoleDroneLevel(ExecutionContext context, string guid)
        {
            await RUN(context, guid, (r =>
            {
                resetAllDroneLevels(context, r);
            }), nameof(FixRoleDroneLevel));
        }

        public async ETTask FixEquipChip(ExecutionContext context, string guid, int chipId, int amount)
        {
            if (amount <= 0)
            {
                context.Print($"扣除{guid}的装备碎片{chipId}时，输入数量不正确：{amount}");
                return;
            }
            var chipCfg = ItemConfigCategory.Instance.Get(chipId);
            if (chipCfg == null || (int)chipCfg.ItemType != 128 || chipCfg.ChildType != 8)
            {
                context.Print($"道具{chipId}不是装备碎片");
                return;
            }

            int equipId = ItemHelper.GetPieceItemId(chipId);
            if (ItemConfigCategory.Instance.GetItemType(equipId) != ItemType.Equip)
            {
                context.Print($"装备碎片{chipId}对应的装备{equipId}不存在");
                return;
            }
            await RUN(context, guid, (r =>
            {
                removeEquipDebris(context, r, chipId, equipId, amount);
            }), nameof(FixEquipChip));
        }

        public async ETTask<string> GetRoleAnalysisFile(string role, int dist = 0, bool includeOrders = false)
        {
            string result = await GetRoleAnalysisFiles(new[] { role }, System.Guid.NewGuid().ToString("N"), dist, includeOrders, 1);
            return result;
        }

        public async ETTask<string> GetRoleAnalysisFiles(string[] roles, string requestId, int dist = 0, bool includeOrders = false, int workers = 2)
        {
            AssertM();
            string result = await WebAdminApi.Invoke("StartRoleAnalysisExport", new DData("roles", roles, "requestId", requestId, "dist", dist, "includeOrders", includeOrders, "workers", workers));
            return result;
        }

        public async ETTask<string> GetRoleAnalysisExportStatus(string requestId)
        {
            AssertM();
            string result = await WebAdminApi.Invoke("GetRoleAnalysisExportStatus", new DData("requestId", requestId));
            return result;
        }

        public async ETTask<string> CancelRoleAnalysisExport(string requestId)
        {
            AssertM();
            string result = await WebAdminApi.Invoke("CancelRoleAnalysisExport", new DData("requestId", requestId));
            return result;
        }

        public async ETTask<string> ResumeRoleAnalysisExport(string requestId)
        {
            AssertM();
            string result = await WebAdminApi.Invoke("ResumeRoleAnalysisExport", new DData("requestId", requestId));
            return result;
        }

        public async ETTask<string> GetRoleAnalysisCapabilities()
        {
            AssertM();
            string result = await WebAdminApi.Invoke("GetRoleAnalysisCapabilities", new DData());
            return result;
        }

        public async ETTask<string> GetRoleAnalysisOrderPage(string role, string beforeId = "", string upperId = "", int limit = 200, bool events = false)
        {
            AssertM();
            string result = await WebAdminApi.Invoke("GetRoleAnalysisOrderPage", new DData("role", role, "beforeId", beforeId, "upperId", upperId, "limit", limit, "events", events));
            return result;
        }

        public async ETTask<string> GetRoleAnalysisRankTop(int type, int dist, int subType = 0, int count = 200, long rankDate = 0)
        {
            AssertM();
            string result = await WebAdminApi.Invoke("GetRoleAnalysisRankTop", new DData("type", type, "dist", dist, "subType", subType, "count", count, "rankDate", rankDate));
            return result;
        }


        internal static async ETTask ModifyRoleAccount(ExecutionContext context, Role role, string newAccount)
        {
            await DBProxyHelper.QueryAsync(new ServerIndexUpsertRequest()
            {
                ServerId = App.DistId,
                Pair = new ServerAccountToRole(newAccount.ToLower(), role.Guid)
            });
            await Maintain.Maintain.UpdateServerIndex(long.Parse($"{App.DistId}{role.Guid}"));//更新index
            role.Account = newAccount;
            role.Profile.Account = newAccount;
        }

        internal static async ETTask GMChangeFigureLevel(ExecutionContext context, Role role, int level)
        {
            if (level <= 0)
            {
                context.Print($"[{App.Name}-{role.Name}-{role.Guid}] 等级不能小于0 {level}");
                return;
            }
            var orgLevel = role.Figure.Level;
            role.Figure.Level = level;
            role.Castle.Exp = 0;
            role.Player.RefreshNextExp();
            role.AddExtraMessage(CastleNotifyType.Level, role.Castle.IID);
            context.Print($"[{App.Name}-{role.Name}-{role.Guid}] 登记修改 {orgLevel} -> {level}");
        }

        internal static async ETTask HotfixBatchMail(DData failure, DData args)
        {
            return;
        }
#if SERVER
        private async ETTask RepairRoleAccountToUser(ExecutionContext context, DData failure, string role, int dist)
        {
            DBProxyComponent dBProxyComponent = SingleComponent<DBProxyComponent>.Instance;
            if (dist > 0 && dist != App.DistId)
            {
                string res = await App.GameServerConfig.FindCrossCallConfig(role, dist).CrossCallAsync("GMLib.RepairRoleAccountToUser", role);
                context.Print(res);
                return;
            }
            string account = role;
            // 修复后最终 user 的 Role_ 引用
            string finalServerId = null;
            string finalRoleId = null;
            // 由于角色账号换成了手机号
            List<ConsistencyActionProvider.ServerAccountToRole> roleIndexes = await dBProxyComponent.QueryIndexByRoleAccount(account);
            if (roleIndexes.Count == 0)
            {
                context.Print($"指定角色账号未查询到角色index，account:{account}");
                return;
            }
            var serverRole = roleIndexes[0];
            finalServerId = $"{serverRole.ServerId:D2}";
            finalRoleId = serverRole.RoleId.ToString();
            if (roleIndexes.Count > 1)
            {
                context.Print($"指定角色账号 {account} 查询到多个角色index！只处理第一个！");
            }
            var users = await DBProxyHelper.QueryAsync(new DBQueryJsonRequest()
            {
                CollectionName = nameof(User),
                Filter = new PartialJsonRequest() { Id = account }.ToJson(),
                Projection = new PartialJsonRequest() { Id = account, RoleId = finalRoleId }.ToJson()
            });
            users.CheckResponseError();
            if (users.JsonList.IsNullOrEmpty())
            {
                string res = $"指定角色账号 {account} 查询user不存在 RoleId!={finalRoleId}";
                context.Print(res);
                return;
            }
            if (users.JsonList.Count > 1)
            {
                string res = $"指定角色账号 {account} 查询多个user存在 RoleId!={finalRoleId}，角色index只能指出一个最终链接的user";
                context.Print(res);
                return;
            }
            string dbRoleId = users.JsonList[0].ToObject<PartialJsonRequest>().RoleId;
            if (dbRoleId == finalRoleId)
            {
                string res = $"指定角色账号 {account} 对应的user与 {role}的Role_ 引用相同，无需修复 {dbRoleId}";
                context.Print(res);
                return;
            }
            long serverId = Convert.ToInt64(finalServerId);
            int roleId = Convert.ToInt32(finalRoleId);
            var serverRoleNewResMap = await DBProxyHelper.Query(new DBQueryRequest()
            {
                Requests = ListObjectHelper.InitList<IRequest>
                (
                new DBIncreaseByIdRequest()
                {
                    CollectionName = nameof(ServerInfo),
                    Id = serverId,
                    FieldName = finalRoleId,
                    Amount = 1,//为了获取最新的roleIid，相当于 ServerInfo.CreateNextRoleId()【强一致性】
                    AutoCreate = false
                },
                 new DBQueryByIdRequest()
                 {
                     CollectionName = nameof(ServerRole),
                     Id = role
                 })
            });
            var serverInfoRes = serverRoleNewResMap[0].CheckResError();
            ServerRole serverRoleCurrent = serverRoleNewResMap[1].CheckResError<ServerRole>();
            if(serverRoleCurrent == null)
            {
                context.Print("不存在角色：" + role);
                return;
            }
            BsonDocument incBson = serverInfoRes.Document;
            BsonValue incValue = incBson.GetValue(((DBIncreaseByIdResponse)serverInfoRes).FieldName);
            long nextRoleIid = incValue.ToInt64();
            long currentRoleIid = nextRoleIid - 1;
            if (serverRoleCurrent.RoleNIid >= nextRoleIid)
            {
                // 一般情况下【极小概率】，角色登录新增到user中时，会出现【新角色nId>=当前角色ServerInfo自增后+1】的情况
                string err = $"非发生过创建角色操作，pid={nextRoleIid}，角色=({role})的serverRole.RoleNIid={serverRoleCurrent.RoleNIid} >= nextRoleIid={nextRoleIid} 禁止修复user字段";
                context.Print(err);
                return;
            }
            if (currentRoleIid < serverRoleCurrent.RoleNIid)
            {
                context.Print($"pid={nextRoleIid}，角色=({role})的serverRole.RoleNIid={serverRoleCurrent.RoleNIid} >= currentRoleIid={currentRoleIid}");
            }
            if (currentRoleIid != serverRoleCurrent.RoleNIid)
            {
                // 账号名ServerInfo会在创建角色、登录角色时维护RoleNIid
                // 一般核对此条件必然满足
                string err = $"pid={currentRoleIid}，角色=({role})的serverRole.RoleNIid={serverRoleCurrent.RoleNIid} != currentRoleIid={currentRoleIid} ServerInfo字段也发生错误";
                context.Print(err);
                return;
            }
            //【此时incBson为原ServerInfo.RoleIid的值】
            var incAfterBson = await DBProxyHelper.Query(new DBQueryByIdRequest()
            {
                Id = serverId,
                CollectionName = nameof(ServerInfo)
            });
            ServerInfo serverInfoDB = incAfterBson.CheckResError<ServerInfo>();
            if (serverInfoDB == null)
            {
                context.Print($"msg:ServerInfo {serverId} 不存在");
                return;
            }
            BsonDocument serverInfoAfterInc = incAfterBson.Document;
            BsonValue roleIidDB = serverInfoAfterInc.GetValue(finalRoleId);
            long roleIidD = roleIidDB.ToInt64();
            if (roleIidD != incValue)
            {
                string err = $"角色iid发生错误：ServerInfo中数据库中iid={roleIidDB} DB单次操作后返回的iid={incValue}";
                context.Print(err);
                return;
            }
            await ConsistencyActionProvider.FixServerAccountToRole(account, serverId, roleId);
            context.Print($"索引表的角色user引用RoleIid={Convert.ToInt32(finalRoleId)}，之前指向的是RoleIid={Convert.ToInt32(dbRoleId)}，确定正确Role写入时serverId=nId*10={serverId}和dbid={dist}一致，已修复索引表，但是此时，角色==账号user下的ServerInfo_(\\d+字段)的数值仍可能大于该角色RoleIid！！！");
            context.Print($"检查该角色的serverRole.RoleNIid={serverRoleCurrent.RoleNIid} 返回数据库iid={incValue}，id引用={roleIidDB}，pid={nextRoleIid} currentRoleIid={currentRoleIid}={finalRoleId}");
            context.Print($"[GM执行结果] 修复成功！serverRole.RoleNIid={serverRoleCurrent.RoleNIid}!=返回数据库iid={incValue}");
        }
#endif

        /// <summary>
        /// GM修改新手引导，设置完成后，新手引导模块将不再自身修改此属性
        /// </summary>
        /// <param name="context">命令行上下文对象</param>
        /// <param name="role">角色</param>
        /// <param name="tutorialId">【新手引导编辑器的线路ID】对应key的TutorialConfig.Id，仅用于打印信息，需确保key是正确的值</param>
        /// <param name="tutorialKey">新手引导完成标识</param>
        internal static void GMSkipTutorialSingle(ExecutionContext context, Role role, string tutorialId, int tutorialKey)
        {
            var preFinished = role.Profile.GetTutorialFinish(tutorialKey);
            role.Profile.SetTutorials(tutorialKey, true);
            context.Print($"{App.Name}-{role.Name}-{role.Guid} skip tutorial success: {tutorialId}({tutorialKey}), wasFinished:{preFinished}");
        }

        /// <summary>
        /// 批量处理新的，对应帐号创建的角色
        /// </summary>
        internal static async ETTask BatchRoleWithDiffAccounts(HashSet<string> accounts, HashSet<string> roles, int num, string prefix)
        {
            return;
        }

        internal static async ETTask BatchRoleForCost(HashSet<string> accounts, HashSet<string> roles, string account)
        {
            return;
        }

        /// <summary>
        /// 扣除玩家道具
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="classId">要扣除的物品</param>
        /// <param name="amount">扣除数量</param>
        /// <param name="currency">返还道具Id</param>
        /// <param name="price">1个物品返还金额</param>
        internal static void DecItem(ExecutionContext context, Role role, int classId, int amount, int currency, int price)
        {
            var now = role.GetItemNum(classId);
            if (now > 0)
            {
                //获取当前数量，最多扣除当前数量
                amount = Math.Min(amount, now);
                //大于0扣除
                if (amount > 0)
                {
                    role.CostItem(classId, amount, "GM");
                    context.Print($"{App.Name}-{role.Name}-{role.Guid}扣除{amount}个{classId}道具");
                    int moneyback = price * amount;
                    if (moneyback > 0)
                    {
                        role.GiveBonus(currency, price * amount, "GM");
                        context.Print($"{App.Name}-{role.Name}-{role.Guid}返还{moneyback}个{currency}道具");
                    }
                }
            }
            else
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid}不存在指定的道具: {classId}");
            }
        }

        /// <summary>
        /// 给玩家补偿道具
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="classId">要补偿的物品</param>
        /// <param name="amount">补偿数量</param>
        internal static void GiveRewards(ExecutionContext context, Role role, int classId, int amount, int magicType)
        {
            role.GiveBonus(classId, amount, "GM", magicType: magicType);
            context.Print($"{App.Name}-{role.Name}-{role.Guid}补偿{amount}个{classId}道具");
        }

        internal static void RemoveItem(ExecutionContext context, Role role, int classId, int amount, bool checkNum)
        {
            if (checkNum)
            {
                string check = role.CheckCostX(classId, amount);
                if (check != null)
                {
                    context.Print($"{App.Name}-{role.Name}-{role.Guid}扣除{amount}个{classId}道具失败：{check}");
                    return;
                }
            }
            role.CostItem(classId, amount, "GM");
            context.Print($"{App.Name}-{role.Name}-{role.Guid}扣除{amount}个{classId}道具");
        }

        internal static void SetItem(Role role, int item, int amount)
        {
            var now = role.GetItemNum(item);
            if (now >= amount)
            {
                role.CostItem(item, now - amount, "GM");
            }
        }

        internal static void SetDiamond(Role role, int amount)
        {
            role.AddDiamond(amount, "GM");
        }

        internal static void SetMoney(ExecutionContext context, Role role, int item, int amount)
        {
            if (item == (int)ItemId.Diamond)
            {
                if (role.Profile.Diamond < amount)
                {
                    context.Print($"{App.Name}-{role.Name}-{role.Guid}钻石不足，当前拥有 {role.Profile.Diamond} ！！！");
                }
                var realCost = Math.Min(amount, (int)role.Profile.Diamond);
                role.UseDiamond(realCost, "GM");
                context.Print($"{App.Name}-{role.Name}-{role.Guid}扣除钻石完成，实际扣除{realCost}，当前拥有 {role.Profile.Diamond}");
                return;
            }
            var now = role.GetItemNum(item);
            if (amount > now)
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid}扣除道具{item}不足，当前拥有 {now} ！！！");
            }
            var realItemCost = Math.Min(amount, now);
            role.CostItem(item, realItemCost, "GM");
            context.Print($"{App.Name}-{role.Name}-{role.Guid}扣除道具{item}完成，实际扣除{realItemCost}，当前拥有 {role.GetItemNum(item)}");
        }

        internal static void RemoveEmblem(Role role, string uid)
        {
            var emblem = role.Emblems.Get(uid);
            if (emblem != null)
            {
                if (emblem.Equipers != null && emblem.Equipers.Count > 0)
                {
                    foreach (var equiper in emblem.Equipers)
                    {
                        role.Player.TakeOffEmblem(emblem.IID, equiper, false);
                    }
                }
                role.Emblems.Remove(emblem.Index);
            }
        }

        internal static void FixMergeBigWatermelon(ExecutionContext context, Role role, int themeId)
        {
            var theme = role.GetTheme<ThemeMergeBigWatermelon>(themeId);
            if (theme == null)
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid} MergeBigWatermelon theme not found: {themeId}");
                return;
            }

            long preSeed = theme.Seed;
            int preRunLevel = theme.RunLevel;
            int preShakePropTimes = theme.RunShakePropTimes;
            int preBuoyancyPropTimes = theme.RunBuoyancyPropTimes;
            int preShakePropBuyTimes = theme.RunShakePropBuyTimes;
            int preBuoyancyPropBuyTimes = theme.RunBuoyancyPropBuyTimes;
            if (preSeed <= 0 && preRunLevel <= 0
                && preShakePropTimes <= 0 && preBuoyancyPropTimes <= 0
                && preShakePropBuyTimes <= 0 && preBuoyancyPropBuyTimes <= 0)
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid} MergeBigWatermelon run state already clean");
                return;
            }

            theme.Seed = 0;
            theme.RunLevel = 0;
            theme.RunShakePropTimes = 0;
            theme.RunBuoyancyPropTimes = 0;
            theme.RunShakePropBuyTimes = 0;
            theme.RunBuoyancyPropBuyTimes = 0;
            context.Print($"{App.Name}-{role.Name}-{role.Guid} fixed MergeBigWatermelon run state theme:{themeId} seed:{preSeed}->0 level:{preRunLevel}->0 shake:{preShakePropTimes}/{preShakePropBuyTimes}->0/0 buoyancy:{preBuoyancyPropTimes}/{preBuoyancyPropBuyTimes}->0/0");
        }

        /// <summary>
        /// 修复合成大西瓜梦想小镇模式异常结束导致的局内状态残留。
        /// 这里不走服务端结算补偿，只清理 ThemeMergeBigWatermelon 的局内状态，防止玩家携带上一局
        /// 的 Seed/RunLevel/道具计数直接进入下一局；参赛次数按当前代码口径仅撤回本局开始时额外扣除的一次。
        /// </summary>
        /// <param name="context">GM 控制台执行上下文，用于输出执行结果。</param>
        /// <param name="role">目标正式服角色实例。</param>
        /// <param name="refundPropBuyTimes">返还的付费频道切换/加速次数；传 -1 时按当前局已有购买次数计算。</param>
        /// <param name="themeId">合成大西瓜梦想小镇的 Theme.Id，默认 0 继续使用当前单主题结构。</param>
        /// <param name="restoreJoinTimes">是否撤回“新局开始应用扣除”额外增加的 JoinTimes。</param>
        internal static void FixMergeBigWatermelonFailedBalance(ExecutionContext context, Role role, int refundPropBuyTimes, int themeId, bool restoreJoinTimes)
        {
            var theme = role.GetTheme<ThemeMergeBigWatermelon>(themeId);
            if (theme == null)
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid} MergeBigWatermelon theme not found: {themeId}");
                return;
            }

            long preSeed = theme.Seed;
            int preRunLevel = theme.RunLevel;
            int preShakePropTimes = theme.RunShakePropTimes;
            int preBuoyancyPropTimes = theme.RunBuoyancyPropTimes;
            int preShakePropBuyTimes = theme.RunShakePropBuyTimes;
            int preBuoyancyPropBuyTimes = theme.RunBuoyancyPropBuyTimes;
            int preJoinTimes = theme.JoinTimes;

            theme.Seed = 0;
            theme.RunLevel = 0;
            theme.RunShakePropTimes = 0;
            theme.RunBuoyancyPropTimes = 0;
            theme.RunShakePropBuyTimes = 0;
            theme.RunBuoyancyPropBuyTimes = 0;
            if (restoreJoinTimes && theme.JoinTimes > 0)
            {
                theme.JoinTimes--;
            }

            int effectiveRefundPropBuyTimes = refundPropBuyTimes >= 0
                ? refundPropBuyTimes
                : preShakePropBuyTimes + preBuoyancyPropBuyTimes;
            int refundDiamond = effectiveRefundPropBuyTimes * ThemeComponentSystem.GetMergeBigWatermelonPropCost();
            if (refundDiamond > 0)
            {
                role.AddDiamond(refundDiamond, "GM");
            }

            context.Print($"{App.Name}-{role.Name}-{role.Guid} fixed MergeBigWatermelon failed balance theme:{themeId} seed:{preSeed}->0 level:{preRunLevel}->0 shake:{preShakePropTimes}/{preShakePropBuyTimes}->0/0 buoyancy:{preBuoyancyPropTimes}/{preBuoyancyPropBuyTimes}->0/0 join:{preJoinTimes}->{theme.JoinTimes} refundPropBuyTimes:{effectiveRefundPropBuyTimes} refundDiamond:{refundDiamond}");
        }


        /// <summary>
        /// 扣除玩家神装，需要自己输入UID（0010200100108005000behf42）
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="eqUid">要扣除的装备UID</param>
        internal static void RemoveGodEquipByUID(ExecutionContext context, Role role, string eqUid)
        {
            // 判断UID是否有效

            if (!eqUid.IsUID())
            {
                context.Print($"输入装备UID错误：{eqUid}");
                return;
            }

            HeroEquipEns equip = role.HeroEquips.Get(eqUid.UID());
            if (equip == null)
            {
                context.Print($"不存在装备：{eqUid}");
                return;
            }
            if (equip.GetQuality().IsQualitySmaller(Quality.Gold))
            {
                context.Print($"装备不是神装：{equip.GetQuality()}---{eqUid}");
                return;
            }

            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            RewardInfos rewards = EquipHelper.GetEquipDecompose(equip, type);
            if (equip.IsEquip)
            {
                EquipType equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
                UnitEns unit = role.Player.GetUnit(equip.Equiper);
                if (unit != null)
                {
                    unit.SetEquip(equipType, 0);
                }
                equip.Equiper = 0;
                role.Player.HeroEquips.Remove(equip.Index);
                if (unit != null)
                {
                    role.Player.AddExtraMessage(SyncType.Equip_DemandReload, unit.IID);
                }
            }

            role.Player.GiveBonus(rewards, "GM");
            role.GiveBonus((int)ItemId.DeleteGoldMail, 1, "GM");
            context.Print($"神装扣除成功：{equip.ClassId}");
        }

        /// <summary>
        /// 扣除玩家背包神装，默认取首个并根据classId自动补充UID
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="classId">代表装备的classId</param>
        internal static void RemoveGodEquipByClassId(ExecutionContext context, Role role, int classId)
        {
            var equip = role.Player.GetBagEquip(classId.UID().UID());
            if (equip != null)
            {
                context.Print($"直接扣除：{classId}");
                RemoveGodEquipInner(equip, ref context, role);
                return;
            }
            context.Print($"背包遍历扣除：{classId}");
            var equips = role.Player.Equips.Values;
            foreach (EquipEns item in equips)
            {
                if (item.ClassId == classId)
                {
                    RemoveGodEquipInner(item, ref context, role);
                    return;
                }
            }
        }
        private static void RemoveGodEquipInner(EquipEns equip, ref ExecutionContext context, Role role)
        {
            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            RewardInfos rewards = EquipHelper.GetEquipDecompose(equip, type);
            role.Player.CostEquip(equip.Index, 1, "GM");
            role.Player.GiveBonus(rewards, "GM");
            role.GiveBonus((int)ItemId.DeleteGoldMail, 1, "GM");
            context.Print($"神装扣除成功：{equip.ClassId}");
        }

        /// <summary>
        ///  回收英雄，如果玩家只有初始英雄，则需等待英雄有等级或觉醒时再回收
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="classId">要扣除的物品</param>
        internal static void CostUnit(ExecutionContext context, Role role, int classId)
        {
            var units = role.GetUnitList(classId);
            if (units == null)
            {
                context.Print($"英雄不存在，无法回收：{classId}");
                return;
            }
            UnitEns currentUnit = null;
            foreach (long iid in units)
            {
                UnitEns unit = role.GetUnit(iid);
                if (unit.Quality == (int)Quality.Orange && unit.Level == 1)
                {
                    currentUnit = unit;
                    break;
                }
            }

            if (currentUnit == null)
            {
                context.Print($"英雄不存在，无法回收：{currentUnit}");
                return;
            }
            if (currentUnit.Quality.IsQualityGreater(Quality.Orange))
            {
                context.Print($"英雄未初始化，无法回收：{currentUnit.Quality}");
                return;
            }
            if (currentUnit.Level > 1)
            {
                context.Print($"英雄等级未初始化，无法回收：{currentUnit.Level}");
                return;
            }
            if (currentUnit.Awaken > 1)
            {
                context.Print($"英雄觉醒未初始化，无法回收：{currentUnit.Level}");
                return;
            }
            int classId2 = ItemHelper.GetPieceId(classId);
            ActivityShop act = role.GetActivity<ActivityShop>((int)ActivityType.DailyChargeShop);
            var configs = act.GetConfigs();
            foreach (var item in configs)
            {
                var config = item.Value as ActivityDailyChargeShopConfig;
                if (config.BonusId1 == classId2)
                {
                    role.Player.RemoveUnit(currentUnit.IID, "GM");
                    role.GiveBonus(config.CostItem, config.Price, "GM");
                    context.Print($"[{role.Guid}|]英雄回收成功");
                    return;
                }
            }

            context.Print($"[{role.Guid}|]英雄回收失败");
        }
        #region 另类修改技能纹章
        internal static void ReplaceEmblemSkill(ExecutionContext context, Role role, string iid, int lSkill, int rSkill)
        {
            EmblemEns emblem = role.Emblems.Get(iid.UID());
            if (emblem == null)
            {
                context.Print($"不存在纹章：{iid}");
                return;
            }
            if (emblem.IsEquip)
            {
                context.Print($"穿戴无法修改：{emblem.ClassId}");
                return;
            }

            var (_, leftLevel) = emblem.GetSkillInfo(0);
            var (_, rightLevel) = emblem.GetSkillInfo(1);

            emblem.AddSkill(0, lSkill, leftLevel);
            emblem.AddSkill(1, rSkill, rightLevel);
            context.Print($"替换成功：{emblem.ClassId}");
        }

        internal static void ReplaceEmblemSkillR(ExecutionContext context, Role role, string iid, int lSkill, int lLevel, int rSkill, int rLevel)
        {
            EmblemEns emblem = role.Emblems.Get(iid.UID());
            if (emblem == null)
            {
                context.Print($"不存在纹章：{iid}");
                return;
            }
            if (emblem.IsEquip)
            {
                context.Print($"穿戴无法修改：{emblem.ClassId}");
                return;
            }

            var (_, leftLevel) = emblem.GetSkillInfo(0);
            var (_, rightLevel) = emblem.GetSkillInfo(1);

            emblem.AddSkill(0, lSkill, lLevel);
            emblem.AddSkill(1, rSkill, rLevel);
            context.Print($"替换成功：{emblem.ClassId}");
        }
        #endregion
    }
}
