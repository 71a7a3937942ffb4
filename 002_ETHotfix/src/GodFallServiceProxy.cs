/*
 * Proxy for play services 51 through 60 that handles the GodFall commands. Roles join through the
 * area server, two commands set flags, and two claim daily task rewards and score-threshold
 * rewards. JoinArea resets the role's GodFallInfo once per season, sends five teams to the area
 * service, and stores the returned state and score. The reward commands read BattleCount, WinCount
 * and MaxScore from that same info. They record each claimed id so a repeat call skips it.
 */
#nullable enable

using System;
using ETModel;

namespace ETHotfix
{
    // 神陨服务代理类
    [PlayServiceProxy(AppType.Game, 51)]
    [PlayServiceProxy(AppType.Game, 52)]
    [PlayServiceProxy(AppType.Game, 53)]
    [PlayServiceProxy(AppType.Game, 54)]
    [PlayServiceProxy(AppType.Game, 55)]
    [PlayServiceProxy(AppType.Game, 56)]
    [PlayServiceProxy(AppType.Game, 57)]
    [PlayServiceProxy(AppType.Game, 58)]
    [PlayServiceProxy(AppType.Game, 59)]
    [PlayServiceProxy(AppType.Game, 60)]
    public class GodFallServiceProxy : GamePlayServiceProxy
    {
        /// <summary>
        /// Commands of this proxy pass 9400 to the base attribute together with their message id.
        /// </summary>
        protected class CommandAttribute : RoleCommandAttribute
        {
            public CommandAttribute(ushort msgId) : base(9400, msgId) { }
        }

        #region 神陨排名
        [CommandAttribute(9401)]
        public async ETTask<DData> CMD_AREA_GODFALL_JOIN(Role role, DData args)
        {
            var response = await JoinArea(role);
            return response;
        }

        /// <summary>
        /// Returns Success without contacting the area server when the stored JoinTime is already
        /// at or after the season start, so a repeat join within a season does nothing.
        /// </summary>
        public async ETTask<DData> JoinArea(Role role)
        {
            var startTime = AreaGodFallConfig.GetSeasonStartTime();
            var info = role.GodFallInfo;
            if (info.JoinTime >= startTime)
            {
                return ResponseUtil.Success;
            }

            // 重置数据
            var initCache = info.InitTeam;
            // InitTeam is saved before Clear and restored after it, so it survives the season
            // reset while the rest of the info is cleared.
            info.Clear();
            info.InitTeam = initCache;

            // Clears the role's p22 log records, then rebuilds the quick team before the teams are
            // read below.
            Api.LogRecord.Clear("p22", role.Guid);

            info.QuickTeam(false);

            // Sends the role's actor id and five team snapshots keyed p1 to p5. On failure the
            // area response is returned as is and none of the fields below are written, including
            // JoinTime.
            var response = await SendArea(10201, new DData
            {
                { "me", role.ActorId },
                { "p1", role.Player.GetTeamDb(TeamType.GodFallRich) },
                { "p2", role.Player.GetTeamDb(TeamType.GodFallMagic) },
                { "p3", role.Player.GetTeamDb(TeamType.GodFallPower) },
                { "p4", role.Player.GetTeamDb(TeamType.NguardFight) },
                { "p5", role.Player.GetTeamDb(TeamType.NguardChallenge) },
            });
            if (!response.IsSuccess())
            {
                return response;
            }
            var state = response.QueryInt("state");

            // 写入数据
            info.Service = Service;
            info.JoinState = state;
            // The season start is stored cast to int, and the early-return check compares this
            // stored value with the long start time.
            info.JoinTime = (int)startTime;

            // 模拟报名标记
            info.FakeJoin = false;
            info.FirstShowTip = false;

            // 分数
            info.Score = response.QueryInt("score");
            info.Time = DateMgr.Local.Now;

            // 开局信息
            info.LogState = 0;
            info.LogData = new DData();
            info.NowRound = 0;
            info.NowTeam = 0;

            // 个人排序分
            info.MaxScore = info.Score;

            // Battle and win counters restart at zero; the daily reward command compares them
            // against each task's NeedValue.
            info.BattleCount = 0;
            info.WinCount = 0;

            // 上报活动解锁
            role.DoUnlock( 157);

            return ResponseUtil.Success;
        }

        [CommandAttribute(9402)]
        public async ETTask<DData> CMD_AREA_GODFALL_FAKE_JOIN(Role role, DData args)
        {
            role.GodFallInfo.FakeJoin = true;
            return ResponseUtil.Success;
        }

        [CommandAttribute(9406)]
        public async ETTask<DData> CMD_AREA_GODFALL_FIRST_TIP(Role role, DData args)
        {
            role.GodFallInfo.FirstShowTip = true;
            return ResponseUtil.Success;
        }

        [CommandAttribute(9404)]
        public async ETTask<DData> CMD_AREA_GODFALL_DAILY_REWARD(Role role, DData args)
        {
            // Battle and win counts are read once before the loop, and every config not yet
            // claimed is checked against them.
            var info = role.GodFallInfo;
            var battleCount = info.BattleCount;
            var winCount = info.WinCount;
            foreach (var config in GodFallDailyTaskConfigCategory.Instance.Values)
            {
                if (info.IsDailyReward(config.Id))
                {
                    continue;
                }
                switch (config.TaskType)
                {
                    case 0:
                        // Type 0 tasks need BattleCount and type 1 tasks need WinCount at or above
                        // NeedValue, so NeedValue 3 with exactly 3 battles grants the bonus. This
                        // continue moves on to the next config, and other task types grant
                        // nothing.
                        if (battleCount < config.NeedValue)
                        {
                            continue;
                        }
                        role.GiveBonus(config.GetBonusInfos(), "神之陨落");
                        // The claim is recorded right after the bonus, so a later call skips this
                        // config.
                        info.SetDailyReward(config.Id);
                        break;
                    case 1:
                        if (winCount < config.NeedValue)
                        {
                            continue;
                        }
                        role.GiveBonus(config.GetBonusInfos(), "神之陨落");
                        info.SetDailyReward(config.Id);
                        break;
                    default:
                        break;
                }
            }

            return ResponseUtil.Success;
        }

        [CommandAttribute(9405)]
        public async ETTask<DData> CMD_AREA_GODFALL_REACH_REWARD(Role role, DData args)
        {
            var info = role.GodFallInfo;

            // Maps MaxScore to a rank config and walks ids from the value FirstUnRankReward gives,
            // called with MaxId and 1, up to that config's id. Missing or already claimed ids are
            // skipped.
            var config = GodFallRankConfigCategory.Instance.GetConfig(info.MaxScore);
            var maxId = config.Id;
            var minId = info.FirstUnRankReward(((ACategory)GodFallRankConfigCategory.Instance).MaxId, 1);
            for (int id = minId; id <= maxId; id++)
            {
                var rConfig = GodFallRankConfigCategory.Instance.Get(id);
                if (rConfig == null || info.IsRankReward(rConfig.Id))
                {
                    continue;
                }
                // The id is marked as claimed before the items are given. ReachIds and ReachNums
                // are paired by index, with the length taken from ReachIds.
                info.SetRankReward(rConfig.Id);
                var rIds = rConfig.ReachIds;
                var rNums = rConfig.ReachNums;
                for (int i = 0, len = rIds.Length; i < len; i++)
                {
                    role.GiveBonus(rIds[i], rNums[i], "神之陨落");
                }
            }
            return ResponseUtil.Success;
        }
        #endregion
    }
}
