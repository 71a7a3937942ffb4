using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 军团杯赛 on the game server: the round and version the zone sends (SYNC_REMOTE, RESET), the
    /// players' commands, which go to the zone (ZoneLegionCupComponentSystem) while the cup plays a round,
    /// and what the zone asks of this server (a role's vote, a legion's team list). A vote takes the
    /// role's vote coins ("num", as the destiny arena cup's: 0 to 1000 in tens), once a round.
    /// </summary>
    public static class LegionCupMatchSystem
    {
        public static int GetRound(this LegionCupMatchComponent self)
        {
            return self.Round;
        }

        private static DData NotOpen()
        {
            return ResponseUtil.CommonError("ZoneLegionCup_Not_Open"); // the error's name guessed
        }

        private static async ETTask<DData> SendZone(this LegionCupMatchComponent self, Role role, ushort msgId, DData args)
        {
            if (self.Round <= 0)
            {
                return NotOpen();
            }
            args.Set("guid", role.Guid);
            args.Set("round", args.QueryInt("round", self.Round));
            return await Api.Zone.SendZone(self.Version, msgId, args);
        }

        /// <summary>
        /// The role's vote info belongs to the cup's version: a new season starts it again (coins given
        /// in the cup's week are given to it, so they stay for its votes).
        /// </summary>
        public static LegionCupRoleInfo GetInfo(this LegionCupMatchComponent self, Role role)
        {
            LegionCupRoleInfo info = role.LegionCupRoleInfo;
            if (info.Version != self.Version)
            {
                info.Clear();
                info.Version = self.Version;
            }
            return info;
        }

        public static async ETTask<DData> CMD_ZONELEGIONCUP_VOTE(this LegionCupMatchComponent self, Role role, DData args)
        {
            if (self.Round <= 0)
            {
                return NotOpen();
            }
            int num = args.QueryInt("num");
            LegionCupRoleInfo info = self.GetInfo(role);
            if (num <= 0 || num > 1000 || num % 10 != 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (info.VoteCoin < num)
            {
                return ResponseUtil.CommonError("ZoneCup_Lack_VoteItem");
            }
            if (info.GetVote(self.Round) != 0)
            {
                return ResponseUtil.CommonError("ZoneCup_Vote_Expired");
            }

            int round = self.Round;
            DData result = await self.SendZone(role, IMSGID.CMD_G2CS_ZONELEGIONCUP_VOTE, new DData("target", args.QueryString("target"), "num", num, "round", round));
            if (!result.IsSuccess())
            {
                return result;
            }
            role.SubZoneLegionCupVoteCoin(num, "军团杯赛投票");
            info.SetVote(round, 1);
            info.SetVoteValue(round, num);
            info.VoteRound = round;
            return result;
        }

        public static ETTask<DData> CMD_ZONELEGIONCUP_VOTE_LIST(this LegionCupMatchComponent self, Role role, DData args)
        {
            return self.SendZone(role, IMSGID.CMD_G2CS_ZONELEGIONCUP_VOTE_LIST, args);
        }

        public static ETTask<DData> CMD_ZONELEGIONCUP_VOTE_MATCH(this LegionCupMatchComponent self, Role role, DData args)
        {
            return self.SendZone(role, IMSGID.CMD_G2CS_ZONELEGIONCUP_VOTE_MATCH, args);
        }

        public static ETTask<DData> CMD_ZONELEGIONCUP_LOAD_GROUPS(this LegionCupMatchComponent self, Role role, DData args)
        {
            return self.SendZone(role, IMSGID.CMD_G2CS_ZONELEGIONCUP_LOAD_GROUPS, args);
        }

        public static ETTask<DData> CMD_ZONELEGIONCUP_LOAD_MATCH(this LegionCupMatchComponent self, Role role, DData args)
        {
            return self.SendZone(role, IMSGID.CMD_G2CS_ZONELEGIONCUP_LOAD_MATCH, args);
        }

        public static ETTask<DData> CMD_ZONELEGIONCUP_GET_TEAM(this LegionCupMatchComponent self, Role role, DData args)
        {
            return self.SendZone(role, IMSGID.CMD_G2CS_ZONELEGIONCUP_GET_TEAM, args);
        }

        /// <summary>
        /// The last champion is known between the cup's rounds too.
        /// </summary>
        public static ETTask<DData> CMD_ZONELEGIONCUP_LAST_CHAMPION(this LegionCupMatchComponent self, Role role, DData args)
        {
            return Api.Zone.SendZone(self.Version, IMSGID.CMD_G2CS_ZONELEGIONCUP_LAST_CHAMPION, new DData("guid", role.Guid));
        }

        public static async ETTask MSG_CS2G_ZONELEGIONCUP_SYNC_REMOTE(this LegionCupMatchComponent self, DData args)
        {
            self.Round = args.QueryInt("round");
            self.Version = args.QueryLong("version");
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// The cup is over: no round plays until the zone syncs the next.
        /// </summary>
        public static async ETTask MSG_CS2G_ZONELEGIONCUP_RESET(this LegionCupMatchComponent self, DData args)
        {
            self.Round = 0;
            self.Version = args.QueryLong("version", self.Version);
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// The zone asks the role's vote of a round ("round"): whether it voted and its coins on it.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONELEGIONCUP_VOTE(this LegionCupMatchComponent self, Role role, string me, DData args)
        {
            int round = args.QueryInt("round", self.Round);
            LegionCupRoleInfo info = self.GetInfo(role);
            await ETTask.CompletedTask;
            return new DData("guid", me, "vote", info.GetVote(round), "num", info.GetVoteValue(round));
        }

        /// <summary>
        /// The team list a legion of this server ("legion") chose for the cup.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONELEGIONCUP_GET_TEAM_LIST(this LegionCupMatchComponent self, DData args)
        {
            Legion legion = await SingleComponent<LegionComponent>.Instance.GetZoneLegionAsync(args.QueryString("legion"));
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_LoadFailed");
            }
            return new DData("list", legion.CupInfo.TeamList ?? new List<string>());
        }

        /// <summary>
        /// The season is settled on the zone: the cup closes here until its next round (what the
        /// settlement pays shows in no file).
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONE_LEGIONWAR_SEASON_BALANCE(this LegionCupMatchComponent self, DData args)
        {
            self.Round = 0;
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }
    }
}
