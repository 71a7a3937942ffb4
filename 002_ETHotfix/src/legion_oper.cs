/*
 * Runs legion GM commands across servers. Handle runs where the player is. Commands that change
 * one legion are routed by SendLegion to the server holding that legion, where ProcessDist applies
 * them. War-score and cup resets go to the zone and are applied by ProcessZone. The "match" switch
 * is either posted to all zone servers or run locally, depending on whether the legion war is
 * cross-server. The remaining commands act directly on local components or on the player's own
 * legion data.
 */
namespace ETHotfix
{
    using System;
    using ETModel;

    /// <summary>
    /// 军团
    /// </summary>
    public class legion_oper : IGMCommand
    {
        /// <summary>
        /// Static counter shared by every bargain on this server. It is appended to the game time
        /// so that two bargains recorded at the same time still get distinct keys.
        /// </summary>
        private static int m_BargainIndex;
        
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            switch (args.QueryString("type"))
            {
                case "exp":
                case "daily":
                case "sethp":
                case "resetdifficulty":
                case "setdifficulty":
                case "legionbargain":
                    return await SendLegion(player, args);
                // First finds a legion that lists the player as a member and stores its guid on
                // the player, so SendLegion can locate it. The break leaves only the foreach, and
                // if no legion matches, the existing guid is kept.
                case "forcequit":
                    foreach (var item in LegionComponent.Instance.Legions.Values)
                    {
                        if(item.IsMember(player.Guid))
                        {
                            player.Legion.Guid = item.Guid;
                            break;
                        }
                    }
                    return await SendLegion(player, args);
                case "reset":
                    //军团等级设置为1
                    this.ResetAllLegionLevel();
                    break;
                case "resetquittime":
                    player.Legion.QuitTime = 0;
                    break;
                case "resetwar":
                    LegionWarComponentSystem.Reset(LegionWarComponent.Instance, false);
                    break;
                case "resetwarzone":
                    LegionWarComponentSystem.Reset(LegionWarComponent.Instance, true);
                    break;
                case "bonus":
                    LegionWarComponentSystem.TryBalance(LegionWarComponent.Instance);
                    break;
                case "weekly":
                    LegionWarComponentSystem.TryWeeklyBalance(LegionWarComponent.Instance);
                    break;
                case "match":
                    this.SetMatchCheck(args);
                    break;
                case "hit":

                    return await HitLegionBoss(player);
                case "setscore":
                case "resetcup":
                    // These types are forwarded to the zone and answered by ProcessZone there.
                    return await DebugComponentSystem.SendZone(DebugComponent.Instance, nameof(legion_oper), args);
                case "resetwild":
                    WildRoarComponentSystem.Reset(WildRoarComponent.Instance, player.Legion.Guid);
                    break;
                case "getwildroaritem":
                    WildRoarComponentSystem.GetWildRoarItem(WildRoarComponent.Instance, player.Role);
                    break;
                case "yesterdayactive":
                    WildRoarComponentSystem.SetYesterdayActive(WildRoarComponent.Instance);
                    break;
                case "legionred":
                    var num = args.QueryInt("num");
                    player.Legion.AddRedPackTaskTimes(1, num);
                    break;
                // Unknown types are logged but still answered with success.
                default:
                    Log.Error("未处理的type" + args.QueryString("type"));
                    break;
            }

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Receives the args built by SendLegion, so "role" holds the player guid and "legion" the
        /// legion guid, which is used for a local legion lookup.
        /// </summary>
        public override async ETTask<DData> ProcessDist(DData args)
        {
            string role = args.QueryString("role");
            var legion = LegionSystem.GetLegion(LegionComponent.Instance, args.QueryString("legion"));
            switch (args.QueryString("type"))
            {
                case "exp":
                    legion.AddExp(args.QueryInt("num"), role);
                    break;
                case "daily":
                    legion.UpdateDaily(DateMgr.Game.Now, true);
                    break;
                case "forcequit":
                    // forcequit returns the error or success from ForceQuitLeigon directly instead
                    // of the shared success at the end.
                    return ForceQuitLeigon(legion, role);
                case "resetdifficulty":
                    ResetLegionBossDifficulty(legion);
                    break;
                case "setdifficulty":
                    SetLegionBossDifficulty(legion, args.QueryInt("id"));
                    break;
                case "sethp":
                    SetLegionBossHp(legion, args.QueryInt("num"));
                    break;
                case "match":
                    // Each call flips SkipMatchCheck, so sending "match" twice restores the
                    // previous setting.
                    LegionWarComponent.Instance.SkipMatchCheck = !LegionWarComponent.Instance.SkipMatchCheck;
                    Log.Warning($"军团战debug开关{LegionWarComponent.Instance.SkipMatchCheck}");
                    break;
                case "legionbargain":
                    LegionBargainConfig giftConfig = LegionBargainConfigCategory.Instance.Get(legion.BargainInfo.GiftId);
                    if (giftConfig == null)
                    {
                        Log.Error("配置不存在");
                    }
                    if (legion.BargainInfo.BargainData?.Count >= 20)
                    {
                        Log.Error("军团讨价还价次数达到上限");
                    }
                    if (legion.BargainInfo.BuyCost <= giftConfig.LimitedPrice)
                    {
                        Log.Error("军团讨价还价价格低于限制");
                    }
                    // The bargain amount is drawn before the master check. It is recorded and
                    // subtracted only where this legion is the master copy; elsewhere success is
                    // returned with nothing stored.
                    int value = legion.BargainInfo.GetBargain();
                    if (!legion.IsMaster)
                    {
                        return await ResponseUtil.SuccessTask();
                    }
                    LegionBargainInfo legionBargainInfo = legion.BargainInfo;
                    var bargainData = new DData() ;
                    // BargainData is created on first use so that the Set below has a target.
                    if (legionBargainInfo.BargainData == null)
                    {
                        legionBargainInfo.BargainData = bargainData; 
                    }
                    // Each entry is keyed by the game time, a "+" and the counter, and stores the
                    // amount. BuyCost then drops by the same amount, so a cost of 500 and a
                    // bargain of 40 leave 460.
                    legion.BargainInfo.BargainData.Set($"{DateMgr.Game.Now}+{m_BargainIndex}", value);
                    legion.BargainInfo.BargainData = legion.BargainInfo.BargainData;
                    legion.BargainInfo.BuyCost -= value;
                    Log.Error($"军团游商讨价还价：{role}+{DateMgr.Game.Now}+{m_BargainIndex}，砍价{value}，现在价格{legion.BargainInfo.BuyCost}");
                    m_BargainIndex++;
                    break;
                default:
                    Log.Error($"{nameof(legion_oper)}.{nameof(ProcessDist)}未支持指令：{args.Query("type")}");
                    break;
            }
            return await ResponseUtil.SuccessTask();
        }

        public override async ETTask<DData> ProcessZone(DData args)
        {
            switch (args.QueryString("type"))
            {
                case "setscore":
                    await ZoneLegionWarComponentSystem.SetWarRank(ZoneLegionWarComponent.Instance);
                    break;
                case "resetcup":
                    await ZoneLegionCupComponentSystem.Reset(ZoneLegionCupComponent.Instance);
                    break;
                default:
                    Log.Error($"{nameof(legion_oper)}.{nameof(ProcessZone)}未支持指令：{args.Query("type")}");
                    break;
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Sets level 1 and exp 0 on every legion returned by GetAll, independent of the calling
        /// player.
        /// </summary>
        public void ResetAllLegionLevel()
        {
            var legions = LegionComponent.Instance.GetAll();
            foreach (var item in legions)
            {
                item.Profile.Level = 1;
                item.Profile.Exp = 0;
            }
        }

        /// <summary>
        /// Returns Legion_NoExist for a missing legion and the CheckDismiss message when that
        /// message is not null. Otherwise it starts the kick without waiting and reports success,
        /// so the response does not reflect the kick's result.
        /// </summary>
        private DData ForceQuitLeigon(Legion legion, string role)
        {
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            string err = legion.CheckDismiss();
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }
            LegionSystem.Kickout(LegionComponent.Instance, legion, role).Coroutine();
            return ResponseUtil.Success;

        }

        /// <summary>
        /// Resets difficulty to 1, clears BossHp and DonateBuff, then drops the boss rank for this
        /// legion guid. A missing legion leaves everything untouched.
        /// </summary>
        private void ResetLegionBossDifficulty(Legion legion)
        {
            if (legion == null)
            {
                return;
            }
            Log.Info("军团Boss重置" + DateMgr.Game.NowFormat);
            legion.Boss.Difficulty = 1;
            legion.Boss.BossHp = 0;
            legion.Boss.DonateBuff = 0;
            LegionSystem.DropBossRank(LegionComponent.Instance, legion.Guid);
        }

        private void SetLegionBossDifficulty(Legion legion, int id)
        {
            if (legion == null)
            {
                return;
            }
            legion.Boss.Difficulty = id;
        }

        /// <summary>
        /// Sends one boss hit at the current difficulty, worth config.Hp minus BossHp minus one: Hp
        /// 1000 and BossHp 700 give 299. When that amount is 0, an error with an empty message is
        /// returned instead.
        /// </summary>
        private async ETTask<DData> HitLegionBoss(Player player)
        {
            Legion legion = await LegionSystem.GetZoneLegionAsync(LegionComponent.Instance, player.Legion.Guid);
            if (legion == null)
            {
                return ResponseUtil.CommonError("");
            }
            int diff = legion.Boss.Difficulty;//难度
            var config = LegionBossConfigCategory.Instance.GetConfig(diff);
            long hp = config.Hp - legion.Boss.BossHp - 1;
            if (hp == 0)
            {
                return ResponseUtil.CommonError("");
            }
            return await LegionSystem.CMD_LEGIONBOSS_BALANCE_GAME(LegionComponent.Instance, player.Role, diff, hp);
        }

        private void SetLegionBossHp(Legion legion, int num)
        {
            if (legion == null)
            {
                return;
            }
            var config = LegionBossConfigCategory.Instance.GetConfig(legion.Boss.Difficulty);
            // Division happens before multiplication, so Hp is first truncated to whole hundreds:
            // Hp 1050 and num 30 give 10 * 70 = 700.
            legion.Boss.BossHp = config.Hp / 100 * (100 - num);
        }

        private void SetMatchCheck(DData args)
        {
            // A cross-server war posts the args to every zone server; otherwise ProcessDist runs
            // here without being awaited.
            if (LegionWarComponentSystem.IsCross(LegionWarComponent.Instance))
            {
                this.PostZoneDists(args);
            }
            else
            {
                this.ProcessDist(args).Coroutine();
            }
        }

        /// <summary>
        /// Adds the player guid as "role" and the legion guid as "legion" to args, which
        /// ProcessDist reads. If the fetched legion is the master copy, the command is processed
        /// here; otherwise args are sent to the server named by legion.Dist.
        /// </summary>
        private async ETTask<DData> SendLegion(Player player, DData args)
        {
            var legion = await LegionSystem.GetZoneLegionAsync(LegionComponent.Instance, player.Legion.Guid);
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            args.Set("role", player.Guid);
            args.Set("legion", legion.Guid);
            if (legion.IsMaster)
            {
                return await this.ProcessDist(args);
            }
            else
            {
                return await DebugComponentSystem.SendZoneDist(DebugComponent.Instance, legion.Dist, nameof(legion_oper), args);
            }
        }

        private void PostZoneDists(DData args)
        {
            DebugComponentSystem.PostZoneDists(DebugComponent.Instance, nameof(legion_oper), args);
        }
    }
}
