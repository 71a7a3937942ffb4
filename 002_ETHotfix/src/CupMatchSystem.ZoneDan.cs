using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The zone dan's commands on the dist: joining and matching go to the zone (ZoneDanComponentSystem);
    /// the day's worship and reward and the week's rank rewards are the role's (ZoneDanInfo).
    /// </summary>
    public static partial class CupMatchSystem
    {
        private const string ZoneDanLogFrom = "跨服段位赛";

        /// <summary>
        /// Joins the zone's dan list of this season and answers the role's score and rank there
        /// (with the day's battles and wins); the best rank of the week is kept for the rank rewards.
        /// </summary>
        public static async ETTask<DData> CMD_ZONEDAN_JOIN(this CupMatchComponent self, Role role, DData args)
        {
            if (!role.IsUnlock(ZoneDanUnlock))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            DData result = await self.QueryZoneDan(role);
            if (!result.IsSuccess())
            {
                return result;
            }

            ZoneDanInfo info = role.ZoneDanInfo;
            result.Set("battle", info.BattleCount); // the day's keys guessed
            result.Set("win", info.WinCount);
            return result;
        }

        /// <summary>
        /// Finds the role an opponent on the zone (the battle's id, target, its dist and both sides'
        /// ranks and scores).
        /// </summary>
        public static async ETTask<DData> CMD_ZONEDAN_MATE(this CupMatchComponent self, Role role)
        {
            if (!role.IsUnlock(ZoneDanUnlock))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            long season = self.GetDanSeason();
            return await Api.Zone.SendZone(season, IMSGID.CMD_G2CS_ZONEDAN_MATE, new DData("iid", role.ActorId, "name", role.Name));
        }

        /// <summary>
        /// 膜拜: once a day, for CommonConfig.ZoneDanWorshipReward (as the castle peak's worship).
        /// </summary>
        public static async ETTask<DData> CMD_ZONEDAN_WORSHIP(this CupMatchComponent self, Role role, DData args)
        {
            ZoneDanInfo info = role.ZoneDanInfo;
            if (info.IsWorship)
            {
                return ResponseUtil.CommonError("ZoneDan_No_Worship"); // the error's name guessed as CastlePeak_No_Worship
            }

            info.IsWorship = true;
            int[] reward = CommonConfig.ZoneDanWorshipReward;
            role.GiveBonus(reward[0], reward[1], ZoneDanLogFrom);
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// The day's reward: once a day, the bonus columns of the dan the role holds now on the zone
        /// (ZoneDanConfig by its score and rank; guessed).
        /// </summary>
        public static async ETTask<DData> CMD_ZONEDAN_DAILY_REWARD(this CupMatchComponent self, Role role, DData args)
        {
            ZoneDanInfo info = role.ZoneDanInfo;
            if (info.IsDailyReward)
            {
                return ResponseUtil.CommonError("ZoneDan_Rewarded"); // guessed error name
            }

            DData result = await self.QueryZoneDan(role);
            if (!result.IsSuccess())
            {
                return result;
            }

            ZoneDanConfig config = ZoneDanConfigCategory.Instance.GetConfig(result.QueryInt("score"), result.QueryInt("rank"));
            if (config == null)
            {
                return ResponseUtil.CommonError();
            }

            info.IsDailyReward = true;
            role.GiveBonus(config.GetBonusInfos(), ZoneDanLogFrom);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// A rank reward of the week (ZoneDanRankBonusConfig by id): once, when the week's best rank
        /// is within the row's Max (guessed from ZoneDanInfo's rank rewards by id).
        /// </summary>
        public static async ETTask<DData> CMD_ZONEDAN_REACH_REWARD(this CupMatchComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");
            ZoneDanInfo info = role.ZoneDanInfo;
            RankBonusConfig config = ZoneDanRankBonusConfigCategory.Instance.Get(id);
            if (config == null || info.IsRankReward(id))
            {
                return ResponseUtil.CommonError();
            }

            if (info.MaxRankId <= 0 || info.MaxRankId > config.Max)
            {
                return ResponseUtil.CommonError("ZoneDan_Not_Reach"); // guessed error name
            }

            info.SetRankReward(id);
            role.GiveBonus(config.GetBonusList(), ZoneDanLogFrom);
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// The role's score and rank on the zone this season (the zone puts it on its list first),
        /// keeping the week's best rank.
        /// </summary>
        private static async ETTask<DData> QueryZoneDan(this CupMatchComponent self, Role role)
        {
            long season = self.GetDanSeason();
            DData result = await Api.Zone.SendZone(season, IMSGID.CMD_G2CS_ZONEDAN_JOIN, new DData("iid", role.ActorId, "version", season));
            if (result.IsSuccess())
            {
                int rank = result.QueryInt("rank");
                ZoneDanInfo info = role.ZoneDanInfo;
                if (rank > 0 && (info.MaxRankId == 0 || rank < info.MaxRankId))
                {
                    info.MaxRankId = rank;
                }
            }
            return result;
        }
    }
}
