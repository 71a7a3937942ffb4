/*
 * Static helpers for server-side battles. StartJumpBattle calls QueryBattle, which calls
 * QueryBattleAuto, which calls SendBattle. SendBattle sends the battle args to a battle server as
 * inner command 8001. For Lazy checks the command is posted without waiting; for Battle and Direct
 * checks the call waits for a reply, retrying while the server reports maintenance. Direct replies
 * then pass through ResponseBattle, which compares the client's reported outcome with the server's
 * recomputed one and may turn a win mismatch into an error. DealCheckData lifts the server's check
 * values to the top level. The remaining members are utilities: display names, robot looks,
 * frame/time conversion, team slot building, damage maxima, tactics flags, and tiered Fix64 value
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ETModel;
using System.Linq;

namespace ETHotfix
{
    public static class BattleHelper
    {
        public const int MaxRunTime = 300;

        private const int BATTLE_MAINTAIN_WAIT_TIME = 15000; // 战斗服维护等待时间(毫秒)
        private const int MAX_RETRY_COUNT = 5; // 最大重试次数

        #region 匹配或挑战战斗
        /// <summary>
        /// Adds the player's team for this battle type to args and runs a full Battle check through
        /// QueryBattle. On success it stores the returned log as started and puts resultDb into the
        /// caller's response. It returns the error DData on failure and null on success, so callers
        /// treat null as success.
        /// </summary>
        public static async ETTask<DData> StartJumpBattle(BattleType battleType, Player player, DData args, DData response)
        {
            DData teamDb = player.GetBattleTeam(battleType);
            args.Set("team", teamDb);
            var queryResDb = await QueryBattle(battleType, player, args, BattleCheckKind.Battle);
            if (!ErrType.IsSuccess(queryResDb))
            {
                return queryResDb;
            }
            DData logDb = queryResDb.QueryData("logDb");
            // The client version is overwritten with the server version, so the stored log always
            // shows matching versions for this path.
            logDb.SetLong("cbv", logDb.QueryLong("sbv"));
            logDb.SetBoolean("isStart", true);
            player.AddBattleLog(battleType, logDb);
            DData resultDb = queryResDb.QueryData("resultDb");
            response.Set("resultDb", resultDb);
            // Copies a top-level logIndex into resultDb only when the reply carries one.
            if (queryResDb.ContainsKey("logIndex"))
            {
                resultDb.SetString("logIndex", queryResDb.QueryString("logIndex"));
            }
            return null;
        }

        /// <summary>
        /// Returns an error DData, a log/result DData, or null. Null is possible only when gm is
        /// set or the check kind is None or Lazy, and no local log was built.
        /// </summary>
        public static async ETTask<DData> QueryBattleAuto(BattleType battleType, Player player, DData args, BattleCheckKind checkType = BattleCheckKind.Default)
        {
            bool gm = args.QueryBoolean("gm", false);
            // A gm request is refused outright when the debug component reports GM as unavailable.
            if (gm && DebugComponentSystem.UnAvalibleGM(SingleComponent<DebugComponent>.Instance))
            {
                return ResponseUtil.CommonError("Battle_Error");
            }
            DData result = null;
            BaseBattleArgs battleArgs = BaseBattleArgs.Create(battleType, player, args);
            // Default is not a kind in itself; the args object chooses the real kind.
            if (checkType == BattleCheckKind.Default)
            {
                checkType = battleArgs.GetBattleCheckKind();
            }
            // gm requests and None checks never contact the battle server; they can only get a
            // locally built log below.
            if (!gm && checkType != BattleCheckKind.None)
            {
                DData sendDb = battleArgs.GetBattleRecordDb(true);
                var challengeResDb = await SendBattle(battleType, checkType, sendDb);
                // A null reply (a Lazy post, or a kind SendBattle does not send) is not treated as
                // a failure and becomes the result.
                if (challengeResDb != null && !ErrType.IsSuccess(challengeResDb))
                {
                    // A Battle_Check_Error can come from ResponseBattle on the Direct path; for
                    // any kind other than Battle it adds one to the player's cheat count.
                    if (checkType != BattleCheckKind.Battle && ErrType.GetErrorDesc(challengeResDb) == "Battle_Check_Error")
                    {
                        player.Profile.AddCheatCount(1);
                    }
                    // The stored battle is dropped on failure unless the hook rule in
                    // CanClearFailedBattle keeps it.
                    if (CanClearFailedBattle(player, battleType, args))
                    {
                        player.RemoveBattle(battleType);
                    }
                    return challengeResDb;
                }
                else
                {
                    result = challengeResDb;
                }
            }
            // When the server gave nothing back but these args need a log, a local record is built
            // with GetBattleRecordDb(false).
            if (result == null && battleArgs.NeedLog)
            {
                result = battleArgs.GetBattleRecordDb(false);
            }
            if (result != null)
            {
                DData logDb = result;
                // A reply may wrap the log under "logDb"; otherwise the result itself is treated
                // as the log.
                if (logDb.ContainsKey("logDb"))
                {
                    logDb = logDb.QueryData("logDb");
                }
                // For Battle kind, cbv is left alone here because StartJumpBattle copies it from
                // sbv. Other kinds take it from args, defaulting to 0.
                if (checkType != BattleCheckKind.Battle)
                {
                    logDb.SetLong("cbv", args.QueryLong("cbv", 0));
                }
                if (gm)
                {
                    logDb.SetBoolean("gm", true);
                }
                if (battleArgs.IsPure)
                {
                    logDb.SetBoolean("isPure", true);
                }
            }
            // Battle and Direct checks that still have no result at this point become
            // Battle_Error; gm, None and Lazy may return null.
            if (result == null && !gm && checkType != BattleCheckKind.None && checkType != BattleCheckKind.Lazy)
            {
                return ResponseUtil.CommonError("Battle_Error");
            }
            return result;
        }

        /// <summary>
        /// Returns true for non-hook requests and for battle types other than Normal and Tower. For
        /// a hook Normal or Tower battle, it returns true only when the hook entry exists, has Flag
        /// 2, and its stored seed equals the request seed. For example, a stored seed of 42 with a
        /// request seed of 42 gives true; a request seed of 43 gives false.
        /// </summary>
        private static bool CanClearFailedBattle(Player player, BattleType type, DData args)
        {
            if (args.QueryBoolean("isHook", false) && (type == BattleType.Normal || type == BattleType.Tower))
            {
                HookBattleEns hookBattle = player.HookBattles.Get((int)type);
                if (hookBattle != null && hookBattle.Flag == 2)
                {
                    // When OtherData is null, seed is null and the comparison below is false, so
                    // the battle is kept.
                    long? seed = hookBattle.OtherData?.QueryLong("seed", 0);
                    return seed == args.QueryLong("seed", 0);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns a null from QueryBattleAuto into Battle_Error, so callers such as StartJumpBattle
        /// always receive a non-null DData.
        /// </summary>
        public static async ETTask<DData> QueryBattle(BattleType battleType, Player player, DData args, BattleCheckKind battleCheckKind = BattleCheckKind.Default)
        {
            var result = await QueryBattleAuto(battleType, player, args, battleCheckKind);
            if (result == null)
            {
                return ResponseUtil.CommonError("Battle_Error");
            }
            return result;
        }

        /// <summary>
        /// Player-less overload: always runs a Battle check, never touches cheat counts or stored
        /// battles, and takes cbv from args (default 0).
        /// </summary>
        public static async ETTask<DData> QueryBattle(BattleType battleType, DData args)
        {
            DData result = null;
            BaseBattleArgs battleArgs = BaseBattleArgs.Create(battleType, null, args);
            DData sendDb = battleArgs.GetBattleRecordDb(true);
            var challengeResDb = await SendBattle(battleType, BattleCheckKind.Battle, sendDb);
            // A null reply passes through and is returned as null.
            if (challengeResDb != null && !ErrType.IsSuccess(challengeResDb))
            {
                return challengeResDb;
            }
            else
            {
                result = challengeResDb;
            }
            if (result != null)
            {
                DData logDb = result;
                if (logDb.ContainsKey("logDb"))
                {
                    logDb = logDb.QueryData("logDb");
                }
                logDb.SetLong("cbv", args.QueryLong("cbv", 0));
            }
            return result;
        }
        /// <summary>
        /// 发到战斗服  在组队进行战斗时失去连接 切回来继续访问原来的战斗服 解决战斗记录无法加载的问题
        /// </summary>
        private static async ETTask<DData> SendBattle(BattleType battleType, BattleCheckKind battleCheckKind, DData args)
        {
            // A missing or empty team stops the call before anything is sent.
            DData team = args.QueryData("team");
            if (team == null || team.Count == 0)
            {
                return ResponseUtil.CommonError("Battle_Error");
            }
            // 战斗检查kind取args.checkKind字段
            args.SetInt("checkKind", (int)battleCheckKind);
            
            // 获取战斗类型对应的最大重试次数
            int maxRetryCount = GetMaxRetryCount(battleType);
            // Counts completed maintenance waits, compared against maxRetryCount. That limit is 0
            // for every type except GodFall.
            int retryCount = 0;

            DData response = null;
            DData logDb = null;
            // Kinds other than Lazy, Battle and Direct send nothing, so response and logDb stay
            // null and the method returns null.
            switch (battleCheckKind)
            {
                case BattleCheckKind.Lazy:
                    // Fire-and-forget: no reply is awaited, so the caller receives null.
                    InnerCommand.Post(GetSession(battleType), 8001, args);
                    break;
                case BattleCheckKind.Battle:
                case BattleCheckKind.Direct:
                    // Each pass fetches the session again, so GodFall may reach a different polled
                    // server on a retry. The loop stops once the retry budget is used or the error
                    // is anything but Battle_Maintain. With GodFall's budget of 5, that is at most
                    // 6 sends and 75 seconds of waiting; other types send exactly once.
                    while (true)
                    {
                        response = await InnerCommand.Send(GetSession(battleType), 8001, args);
                        if (retryCount >= maxRetryCount)
                        {
                            break;
                        }
                        string errorDesc = ErrType.GetErrorDesc(response);
                        if (errorDesc != "Battle_Maintain")
                        {
                            break;
                        }
                        Log.Warning($"[{GetBattleName(battleType)}] 战斗服维护中，{BATTLE_MAINTAIN_WAIT_TIME}ms后重试，当前重试次数: {retryCount + 1}/{maxRetryCount}");
                        await TimerComponent.Instance.WaitAsync(BATTLE_MAINTAIN_WAIT_TIME);
                        retryCount++;
                    }
                    // A Battle reply has its checkData lifted and is returned directly. A Direct
                    // reply is placed in args["response"] for ResponseBattle, and that method's
                    // result replaces it.
                    if (battleCheckKind == BattleCheckKind.Battle)
                    {
                        // Battle kind reads "logDb" from the reply without a null check on
                        // response.
                        logDb = response.QueryData("logDb");
                        DealCheckData(logDb);
                    }
                    else
                    {
                        logDb = response.QueryData("logDb");
                        args.SetData("response", response);
                        // 战斗结果
                        response = await ResponseBattle(args);
                    }
                    break;
            }
            // Only logs flagged IsReplay are stored. The returned index goes into resultDb, and
            // the null-conditional calls skip this when ResponseBattle returned an error without a
            // resultDb.
            if (logDb != null && logDb.QueryBoolean("IsReplay"))
            {
                string logIndex = await BattleLogDataSystem.AddLogAsync(SingleComponent<BattleLogDataComponent>.Instance, logDb);
                if (!string.IsNullOrEmpty(logIndex))
                {
                    response?.QueryData("resultDb")?.SetString("logIndex", logIndex);
                }
            }
            return response;
        }

        private static int GetMaxRetryCount(BattleType battleType)
        {
            if (battleType == BattleType.GodFall) // 神陨类型重试
            {
                return MAX_RETRY_COUNT;
            }
            return 0; // 其他类型不重试
        }
        /// <summary>
        /// GodFall takes a server config from Polling on every call. Other types use the single
        /// battle server from the app config. Either way, the session is resolved by its inner IP
        /// and port.
        /// </summary>
        public static Session GetSession(BattleType battleType)
        {
            BattleServerConfig battleServerConfig = null;
            if (battleType == BattleType.GodFall)
            {
                battleServerConfig = BattleServerConfigCategory.Instance.Polling();
            }
            else
            {
                battleServerConfig = App.Config.BattleServer;
            }
            return App.GetSession(battleServerConfig.InnerIPPort);
        }
        #endregion
        #region 战斗
        /// <summary>
        /// Runs a battle locally and returns false if it throws, after logging the exception. In
        /// all cases the finally block removes the battle id from the parent BattleMgr and invokes
        /// the captured end action; afterwards, action receives the result.
        /// </summary>
        public static async ETTask<bool> RunBattle(BaseBattleField battle, int level = 0, Action<BaseBattleField> overAction = null, Action<bool> action = null)
        {
            long battleId = battle.BattleId;
            bool result = true;
            Action endAction = battle.BattleInfo.EndAction;
            // The end action is detached before the run; the captured copy runs once in finally,
            // even when entering or running throws.
            battle.BattleInfo.EndAction = null;
            BattleMgr battleMgr = battle.GetParent<BattleMgr>();
            try
            {
                // Level 0 means use the level stored in BattleInfo.
                if (level == 0)
                {
                    level = battle.BattleInfo.Level;
                }
                await Executor.I.Wait(async () =>
                {
                    // Entering the battle is awaited before the server run starts; both steps run
                    // inside the same callback.
                    await battle.EnterBattle(level, true);
                    await battle.BattleInfo.RunBattleServer(overAction);
                }, "RunBattle");
            }
            catch (Exception e)
            {
                Log.Error(e);
                result = false;
            }
            finally
            {
                battleMgr?.RemoveBattleId(battleId);
                endAction?.Invoke();
            }
            if (action != null)
            {
                action(result);
            }
            return result;
        }
        /// <summary>
        /// Compares the client's report in args with the server reply stored in args["response"].
        /// It returns that reply, a check error when the win flags differ outside stress mode, or
        /// null for null args.
        /// </summary>
        public static async ETTask<DData> ResponseBattle(DData args)
        {
            if (args == null)
            {
                return null;
            }
            DData temp = args.QueryData("response");
            // The reply is removed so the args dumped into the error logs below contain only the
            // client data.
            args.Remove("response");
            string guid = args.QueryString("guid");
            long cVersion = args.QueryLong("cbv");
            long sVersion = args.QueryLong("sbv");
            BattleType battleType = (BattleType)args.QueryInt("type");
            string name = await Api.Figure.GetNameAsync(guid) ?? "未知";
            // A server-side error is only logged; temp is returned unchanged, so the caller sees
            // the failure.
            if (!ErrType.IsSuccess(temp))
            {
                Log.Error($"[{name}-{guid}] [{GetBattleName(battleType)}] 服务端-v{sVersion}战斗 [{(args.QueryBoolean("iswin", false) ? "胜利" : "失败")}]，战斗出错：{ErrType.GetErrorDesc(temp)}，请检查\n{args}");
            }
            else
            {
                DealCheckData(temp);
                // Mismatch logs are written only when client and server versions are equal; with
                // different versions, differing results are not logged.
                bool isSame = (cVersion == sVersion);
                switch (battleType)
                {
                    // Boss-type battles compare the client's fill.damage with checkDamage set by
                    // DealCheckData. A difference is only logged and never rejects the result.
                    case BattleType.DailyBoss:
                    case BattleType.LegionBoss:
                    case BattleType.KuroshioJoy:
                    case BattleType.Kuroshio:
                    case BattleType.CarnivalDungeonBoss:
                    case BattleType.BossRise:
                    case BattleType.BossRelay:
                        {
                            DData clientDb = args.QueryData("fill");
                            long damage = clientDb.QueryLong("damage");
                            long checkDamage = temp.QueryLong("checkDamage");
                            bool isError = damage != checkDamage;
                            string stepStr = string.Empty;
                            if (battleType == BattleType.DailyBoss)
                            {
                                int stepNum = clientDb.QueryInt("step");
                                int stepCheckNum = temp.QueryInt("checkStep");
                                isError = isError || stepNum != stepCheckNum;
                                // DailyBoss also adds the client and server step numbers to the
                                // log text.
                                stepStr += $" 阶段：[c:{stepNum}|s:{stepCheckNum}]";
                            }
                            if (damage != checkDamage)
                            {
                                if (isSame)
                                {
                                    Log.Error($"[{name}-{guid}] [{GetBattleName(battleType)}] 服务端-v{sVersion}战斗 伤害：[c:{damage}|s:{checkDamage}] {stepStr} ，疑似存在作弊情况，请检查\n{args}");
                                }
                            }
                        }
                        break;
                    default:
                        {
                            // Other types compare the win flag and the final random seed. A seed
                            // mismatch alone is only logged; a win mismatch returns an error.
                            bool cIsWin = args.QueryBoolean("iswin", false);
                            long cFseed = args.QueryLong("fseed", 0);

                            bool sIsWin = temp.QueryBoolean("iswin", false);
                            long sFseed = temp.QueryLong("fseed", 0);
                            if ((cIsWin != sIsWin) || cFseed != sFseed)
                            {
                                // The server's check level is preferred; 0 falls back to the
                                // client's value.
                                int checkLevel = temp.QueryInt("checklv");
                                if (checkLevel == 0)
                                {
                                    checkLevel = args.QueryInt("checklv");
                                }
                                if (isSame)
                                {
                                    Log.Error($"[{name}-{guid}] [{GetBattleName(battleType)}-{checkLevel}] 服务端-v{sVersion}战斗 结果[c:{(cIsWin ? "胜" : "败")}|s:{(sIsWin ? "胜" : "败")}] 结束随机种子：[c:{cFseed}|s:{sFseed}]，疑似存在作弊情况，请检查\n{args}");
                                }
                                // Example: the client reports a win and the server a loss. With
                                // equal versions this returns Battle_Check_Error, which
                                // QueryBattleAuto counts as cheating for non-Battle kinds; with
                                // different versions it returns Battle_Check_Version. Stress mode
                                // skips the rejection.
                                if ((cIsWin != sIsWin) && !App.Options.IsStressMode)
                                {
                                    return ResponseUtil.CommonError(isSame ? "Battle_Check_Error" : "Battle_Check_Version");
                                }
                            }
                        }
                        break;
                }
            }
            return temp;
        }

        /// <summary>
        /// 处理checkData相关
        /// </summary>
        /// <param name="temp"></param>
        public static void DealCheckData(DData temp)
        {
            // Moves damage and step from the nested checkData to checkDamage and checkStep on the
            // top level, then removes checkData. Only positive values are copied, so a zero leaves
            // the key absent and later reads get their default, for example checkDamage 0 in
            // ResponseBattle.
            string checkKey = "checkData";
            if (temp == null || !temp.ContainsKey(checkKey))
            {
                return;
            }
            DData checkData = temp.QueryData(checkKey);
            temp.Remove(checkKey);
            long damage = checkData.QueryLong("damage");
            int step = checkData.QueryInt("step");
            if (step > 0)
            {
                temp.Add("checkStep", step);
            }
            if (damage > 0)
            {
                temp.SetLong("checkDamage", damage);
            }
        }
        #endregion
        #region 工具
        /// <summary>
        /// Appends the name for races 1 to 7 to the given prefix; any other race returns the prefix
        /// unchanged. For example, race 3 with prefix "A" returns "A" followed by the third race
        /// name.
        /// </summary>
        public static string GetRaceLogType(this int race, string type = "")
        {
            switch (race)
            {
                case 1:
                    type += "神圣灵域";
                    break;
                case 2:
                    type += "弥亚城邦";
                    break;
                case 3:
                    type += "自然誓约";
                    break;
                case 4:
                    type += "天空之屿";
                    break;
                case 5:
                    type += "暗影之隙";
                    break;
                case 6:
                    type += "熔铁之盟";
                    break;
                case 7:
                    type += "异界来客";
                    break;
                default:
                    break;
            }
            return type;
        }
        /// <summary>
        /// The name comes from the name library keyed by actorId.
        /// </summary>
        public static string GetRobotName(long actorId)
        {
            return UserNameLibraryCategory.Instance.GetRandomName(actorId);
        }

        /// <summary>
        /// Seeded by actorId, so one actor always gets the same head icon. The pool is min(44, max
        /// head id − 30001) ids starting at 30001; a max head id of 30020 gives 19 candidates from
        /// 30001 upward.
        /// </summary>
        public static int GetRobotIcon(long actorId)
        {
            using RandomX random = RandomX.Get(actorId);
            int maxId = FigureItemConfigCategory.Instance.GetMaxId((int)FigureItemConfig.FigureItemType.Head) - 30001;
            int num = UnityEngine.Mathf.Min(44, maxId);
            int index = random.Next(num);
            return 30001 + index;
        }
        /// <summary>
        /// Every robot gets the same frame, whatever the actor.
        /// </summary>
        public static int GetRobotFrame(long actorId)
        {
            return 36001;
        }

        /// <summary>
        /// Frames are 0.2 seconds long and partial frames are dropped: 1.0 s gives 100 / 20 = 5,
        /// and 0.39 s gives 39 / 20 = 1. Frame2Time reverses this, so 5 frames gives 1.0 s.
        /// </summary>
        public static int Time2Frame(float distTime)
        {
            return (int)(distTime * 100) / 20;
        }
        public static float Frame2Time(int frame)
        {
            return frame * 0.2f;
        }

        /// <summary>
        /// Returns null only when teamConfig is null; otherwise the list may be empty. SlotInfos
        /// entries are deep-copied, so later edits do not touch the config.
        /// </summary>
        public static List<DData> ExchangeDb(TeamConfig teamConfig, int level = 0)
        {
            List<DData> heros = null;
            if (teamConfig != null)
            {
                var slotinfos = teamConfig.Other.QueryDataList("SlotInfos", false);
                heros = new List<DData>();
                if (slotinfos != null)
                {
                    for (int i = 0; i < slotinfos.Count; i++)
                    {
                        var extras = new DData();
                        extras.CopyDeeply(slotinfos[i], true);
                        heros.Add(extras);
                    }
                }

                // The castle is added as a pseudo-slot 10000. It uses the level argument when
                // positive, else the team level.
                if (teamConfig.Castle > 0)
                {
                    var castle = new DData();
                    castle.Set("UnitId", teamConfig.Castle);
                    castle.Set("Level", level > 0 ? level : teamConfig.Level);
                    castle.Set("Slot", 10000);
                    heros.Add(castle);
                }
                // Entries whose Level is 0 inherit the team level, but only when that team level
                // is positive.
                for (int i = 0; i < heros.Count; i++)
                {
                    var hero = heros[i];
                    if (teamConfig.Level > 0 && hero.QueryInt("Level") == 0)
                    {
                        hero.Set("Level", teamConfig.Level);
                    }
                }
            }
            return heros;
        }

        /// <summary>
        /// The init flag makes repeat calls no-ops, so maxima are computed once per DData. Both
        /// camps feed the same three maxima; because they start at 0, empty lists or only negative
        /// values yield 0.
        /// </summary>
        public static void RefreshDamageDb(DData data)
        {
            if (data.QueryBoolean("init", false))
            {
                return;
            }
            data.SetBoolean("init", true);
            List<DamageInfo> self = data.QueryList<DamageInfo>("self");
            List<DamageInfo> enemy = data.QueryList<DamageInfo>("enemy");
            long maxDamage = 0;
            long maxSuffer = 0;
            long maxCure = 0;
            for (int i = 0; i < self.Count; i++)
            {
                DamageInfo info = self[i];
                if (info.Damage > maxDamage)
                {
                    maxDamage = (long)info.Damage;
                }
                if (info.Suffer > maxSuffer)
                {
                    maxSuffer = (long)info.Suffer;
                }
                if (info.Cure > maxCure)
                {
                    maxCure = (long)info.Cure;
                }
            }
            for (int i = 0; i < enemy.Count; i++)
            {
                DamageInfo info = enemy[i];
                if (info.Damage > maxDamage)
                {
                    maxDamage = (long)info.Damage;
                }
                if (info.Suffer > maxSuffer)
                {
                    maxSuffer = (long)info.Suffer;
                }
                if (info.Cure > maxCure)
                {
                    maxCure = (long)info.Cure;
                }
            }
            data.Set("maxDamage", maxDamage);
            data.Set("maxSuffer", maxSuffer);
            data.Set("maxCure", maxCure);
        }
        /// <summary>
        /// Maps Player and Enemy to each other; every other camp maps to Other.
        /// </summary>
        public static BattleCamp EnemyCamp(this BattleCamp battleCamp)
        {
            switch (battleCamp)
            {
                case BattleCamp.Player:
                    return BattleCamp.Enemy;
                case BattleCamp.Enemy:
                    return BattleCamp.Player;
                default:
                    return BattleCamp.Other;
            }
        }

        /// <summary>
        /// One flag per TacticsSet value, in the order Enum.GetValues yields them.
        /// </summary>
        public static List<bool> GetTacticsList(PlayerProfile player)
        {
            List<bool> list = new List<bool>();
            var names = Enum.GetValues(typeof(TacticsSet));
            foreach (TacticsSet type in names)
            {
                list.Add(player.GetTactics((int)type));
            }
            return list;
        }

        /// <summary>
        /// Each comma-separated item becomes true if it parses to a non-zero int. Unparsable items
        /// become false, because TryParse leaves 0, so "1,0,x,2" gives true, false, false, true.
        /// Null or empty input gives an empty list.
        /// </summary>
        public static List<bool> GetTacticsList(string str)
        {
            List<bool> list = new List<bool>();
            if (!string.IsNullOrEmpty(str))
            {
                var arr = str.Split(',');
                int type;
                foreach (var item in arr)
                {
                    int.TryParse(item, out type);
                    list.Add(type != 0);
                }
            }
            return list;
        }

        /// <summary>
        /// The inverse format of the string overload of GetTacticsList: true, false gives "1,0",
        /// and a null or empty list gives an empty string.
        /// </summary>
        public static string GetTacticsLog(List<bool> list)
        {
            if (list == null || list.Count <= 0)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append($"{(list[i] ? 1 : 0)}");
                if (i != list.Count - 1)
                {
                    sb.Append(",");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Display names used in log lines; GetBattleName falls back to the enum name for types not
        /// listed.
        /// </summary>
        private static readonly Dictionary<BattleType, string> s_BattleTypeNameMap = new Dictionary<BattleType, string>
        {
            {BattleType.Temp,"临时展示"},
            {BattleType.None,"无"},
            {BattleType.Normal,"主线"},
            {BattleType.Ladder,"竞技场"},
            {BattleType.Abyss,"深渊裂隙"},
            {BattleType.Tower,"黑潮之路"},
            {BattleType.SecretMap,"秘境"},
            {BattleType.DailyBoss,"魔物入侵"},
            {BattleType.RaceTower,"联合作战"},
            {BattleType.Lode,"矿脉挑战"},
            {BattleType.Trial,"试炼山谷"},
            {BattleType.ThemeHero,"活动英雄副本"},
            {BattleType.ExercisePve,"战斗演武pve"},
            {BattleType.ExercisePvp,"战斗演武pvp"},
            {BattleType.LegionBoss,"军团Boss"},
            {BattleType.LodeBoss,"矿脉Boss"},
            {BattleType.Duel,"切磋"},
            {BattleType.LegionWar,"军团战"},
            {BattleType.LegionWarRaid,"军团战突袭"},
            {BattleType.Tohno,"远野之战"},
            {BattleType.KuroshioJoy,"七天乐黑潮挑战"},
            {BattleType.Kuroshio,"黑潮挑战"},
            {BattleType.CarnivalDungeon,"活动小丑大作战"},
            {BattleType.CarnivalDungeonBoss,"活动小丑大作战Boss"},
            {BattleType.DiamondAdv,"钻石冒险"},
            {BattleType.CastlePeak,"城堡顶峰"},
            {BattleType.ZoneDan,"区服段位"},
            {BattleType.CastleTrainCamp,"城堡训练营"},
            {BattleType.ThemeDisplay,"且试身手"},
            {BattleType.RallyMatch,"拉力赛擂台"},
            {BattleType.GodRegion,"跨服神域"},
            {BattleType.HomeGuard,"家园守卫战"},
            {BattleType.DiceMapPvp,"骰子玩法战斗"},
            {BattleType.TrialTowerSingle,"试炼塔单人" },
            {BattleType.TrialTowerAll,"试炼塔" },
            {BattleType.TohnoTower,"原野版黑潮" },
            {BattleType.ZoneCup,"跨服巅峰王者战" },
            {BattleType.ThemeHeroPVP,"活动英雄副本pvp" },
            {BattleType.ThemeBoss,"活动Boss" },
            {BattleType.GloryJourney,"荣耀征途" },
            {BattleType.Rift,"时空裂隙" },
            {BattleType.BossRise,"Boss连战" },
            {BattleType.PvPDisplay,"PVP展示"},
            {BattleType.PvEDisplay,"PVE展示"},
            {BattleType.HeroPoetry,"英雄诗篇"},
            {BattleType.LegionCup,"军团争霸赛"},
            {BattleType.MultiplePve,"多人PVE"},
            {BattleType.Challenge,"挑战之境"},
            {BattleType.ChallengeSingle,"挑战之境单人"},
            {BattleType.HolyVault,"圣物宝库"},
            {BattleType.GodFall,"神陨"},
            {BattleType.Maze,"迷宫"},
            {BattleType.JobTrial,"职业试炼"},
            {BattleType.BossRelay,"Boss车轮战"},
            {BattleType.ZoneDestinyArena,"天命猎场"},
            {BattleType.ZoneDestinyArenaCup,"天命猎场投票"},
            {BattleType.VoidClash,"魔渊鏖战"},
            {BattleType.Test,"测试战斗"},
            {BattleType.PlayerTest,"玩家对战测试"},
            {BattleType.Display,"展示" },
            {BattleType.DpsTest,"Dps测试" },
            {BattleType.Explore,"探索" },
        };

        public static string GetBattleName(BattleType battleType)
        {
            if (s_BattleTypeNameMap.TryGetValue(battleType, out var name))
            {
                return name;
            }
            return battleType.ToString();
        }

        /// <summary>
        /// values holds (threshold, value) pairs. The scan goes from the last pair backward and
        /// returns the value of the first pair whose threshold is at most cur. With
        /// [10,1,20,2,30,3] and cur 25, 30 fails and 20 matches, giving 2; cur 5 gives zero. An odd
        /// length or fewer than two entries also gives zero.
        /// </summary>
        public static Fix64 GetErosionValue(int cur, Fix64[] values)
        {
            if (values == null || values.Length < 2 || values.Length % 2 != 0)
            {
                return Fix64.zero;
            }
            Fix64 result = Fix64.zero;
            int start = values.Length;
            for (int i = start - 1; i >= 0; i -= 2)
            {
                // 配表值
                if (cur >= values[i - 1])
                {
                    result = values[i];
                    break;
                }
            }
            return result;
        }

        private static Fix64 GetJPErosionValue(int cur, Fix64[] values)
        {
            if (values == null || values.Length < 2)
            {
                return Fix64.zero;
            }

            // values[0] encodes level × 10 + index, with the index between 1 and 4, and values[1]
            // is the base value. The current value cur uses the same encoding.
            int configValue = values[0].int_value;
            int configLevel = configValue / 10;
            int configIndex = configValue % 10;

            int curLevel = cur / 10;
            int curIndex = cur % 10;
            if (configLevel <= 0 || configIndex <= 0 || configIndex > 4 || curLevel <= 0 || curIndex <= 0 || curIndex > 4)
            {
                return Fix64.zero;
            }
            // Step counts index positions between the two codes, four per level. Config 12 and cur
            // 21 give (2 − 1) × 4 + 1 − 2 = 3; cur below the config gives zero.
            int step = (curLevel - configLevel) * 4 + curIndex - configIndex;
            if (step < 0)
            {
                return Fix64.zero;
            }

            Fix64 result = values[1];
            for (int i = 0; i < step; i++)
            {
                // Each step adds 5 while the value is below 110, and 10 after that. With base 100
                // and 3 steps: 105, 110, 120.
                result += result < 110 ? 5 : 10;
            }

            return result;
        }

        /// <summary>
        /// 计算领域保留值
        /// </summary>
        /// <param name="stayDay">持有天数</param>
        /// <param name="values">持有变化</param>
        /// <param name="passCount">经过的纪元数</param>
        /// <param name="downValue">纪元保留值</param>
        /// <param name="minValue">最小保留值</param>
        /// <param name="maxValue">最大保留值</param>
        /// <param name="initValue">初始保留值</param>
        /// <returns></returns>
        public static Fix64 GetBlessValue(int stayDay, Fix64[] values, int passCount, Fix64 downValue, Fix64 minValue, Fix64 maxValue, Fix64 initValue)
        {
            if (values == null || values.Length < 2 || values.Length % 2 != 0)
            {
                return Fix64.zero;
            }
            // 保留值
            var result = initValue;
            // values holds (day, per-day value) pairs, scanned from the highest day down. Each
            // reached tier adds days-in-tier × value, then lowers stayDay below that tier. With
            // [1,2,5,3], stayDay 7 and initValue 0: days 5 to 7 add 3 × 3 = 9, days 1 to 4 add 4 ×
            // 2 = 8, giving 17.
            int start = values.Length;
            for (int i = start - 1; i >= 0; i -= 2)
            {
                // 配表值
                int day = values[i - 1].int_value;
                Fix64 v = values[i];
                if (stayDay >= day)
                {
                    result += (stayDay - day + 1) * v;
                    stayDay = day - 1;
                }
            }
            // A maxValue of 0 or less means no cap; likewise, a minValue of 0 or less means no
            // floor below.
            if (maxValue > 0 && result > maxValue)
            {
                result = maxValue;
            }

            // Each passed epoch multiplies by downValue and keeps one decimal through the ×10,
            // int_value, ÷10 step. For example, 17 × 0.8 = 13.6 stays 13.6. Falling below minValue
            // at any epoch zeroes the result and stops the loop.
            Fix64 scaleRadio = Fix64.New(10);
            if (result > 0 && passCount > 0)
            {
                for (int i = 0; i < passCount; i++)
                {
                    result *= downValue;
                    result = (result * scaleRadio).int_value / scaleRadio;
                    if (minValue > 0 && result < minValue)
                    {
                        result = Fix64.zero;
                        break;
                    }
                }
            }
            // This final floor check also covers passCount 0 and non-positive results, which skip
            // the loop.
            if (minValue > 0 && result < minValue)
            {
                result = Fix64.zero;
            }
            return result;
        }
        #endregion
    }
}
