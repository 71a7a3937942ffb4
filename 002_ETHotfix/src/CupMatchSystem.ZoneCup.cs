/*
 * Forwards a role's zone cup commands from this dist to the zone server. SendZoneCup refuses them
 * unless the cup timer exists and its round is above zero, adds the role's guid, name, this dist's
 * id and the current round to the args, and sends them to the zone picked by the timer's start
 * time. The vote handler checks the vote state, the amount and the role's coins before sending,
 * and takes the coins only after a successful reply.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The zone cup's commands on the dist: while the cup plays (its timer's round), they go to the
    /// zone of the cup's version (its start time) with the role's guid; a vote takes the role's vote
    /// coins ("num") while the round is in its vote state.
    /// </summary>
    public static partial class CupMatchSystem
    {
        private static async ETTask<DData> SendZoneCup(this CupMatchComponent self, Role role, ushort msgId, DData args)
        {
            // Timer is tested before GetRound because GetRound reads Timer.State; a round of zero
            // or less means the cup is not running.
            if (self.Timer == null || self.GetRound() <= 0)
            {
                return ResponseUtil.CommonError("ZoneCup_Not_Open"); // the error's name guessed
            }
            // These values are set by the server here, not read from the client's args.
            args.Set("guid", role.Guid);
            args.Set("name", role.Name);
            args.Set("dist", App.DistId);
            args.Set("round", self.GetRound());
            // The timer's StartTime is the cup's version and selects which zone receives the
            // command.
            return await Api.Zone.SendZone(self.Timer.StartTime, msgId, args);
        }

        public static async ETTask<DData> CMD_ZONECUP_VOTE(this CupMatchComponent self, Role role, DData args)
        {
            int num = args.QueryInt("num");
            if (self.Timer == null || !ZoneCupState.IsVote(self.Timer.State))
            {
                return ResponseUtil.CommonError("ZoneCup_Vote_Expired");
            }
            // num must be 0 to 1000 in steps of 10: 250 passes, 255 or 1010 fail. A vote of 0
            // passes and spends nothing.
            if (num < 0 || num > 1000 || num % 10 != 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (role.ZoneCup.VoteCoin < num)
            {
                return ResponseUtil.CommonError("ZoneCup_Lack_VoteItem");
            }
            // Coins are taken only when the zone reports success, so a failed send costs nothing.
            DData result = await self.SendZoneCup(role, IMSGID.CMD_G2CS_ZONECUP_VOTE, args);
            if (result.IsSuccess() && num > 0)
            {
                role.SubZoneCupVoteCoin(num, "跨服杯赛投票");
            }
            return result;
        }

        public static ETTask<DData> CMD_ZONECUP_VOTE_LIST(this CupMatchComponent self, Role role, DData args)
        {
            return self.SendZoneCup(role, IMSGID.CMD_G2CS_ZONECUP_VOTE_LIST, args);
        }

        public static ETTask<DData> CMD_ZONECUP_VOTE_MATCH(this CupMatchComponent self, Role role, DData args)
        {
            return self.SendZoneCup(role, IMSGID.CMD_G2CS_ZONECUP_VOTE_MATCH, args);
        }

        public static ETTask<DData> CMD_ZONECUP_MY_MATCH(this CupMatchComponent self, Role role, DData args)
        {
            return self.SendZoneCup(role, IMSGID.CMD_G2CS_ZONECUP_MY_MATCH, args);
        }

        public static ETTask<DData> CMD_ZONECUP_UPDATE_TEAM(this CupMatchComponent self, Role role, DData args)
        {
            // Sends the role's Pvp3 team as "team".
            args.Set("team", role.GetTeamDb(TeamType.Pvp3));
            return self.SendZoneCup(role, IMSGID.CMD_G2CS_ZONECUP_UPDATE_TEAM, args);
        }

        public static ETTask<DData> CMD_ZONECUP_LOAD_GROUPS(this CupMatchComponent self, Role role, DData args)
        {
            return self.SendZoneCup(role, IMSGID.CMD_G2CS_ZONECUP_LOAD_GROUPS, args);
        }

        public static ETTask<DData> CMD_ZONECUP_LOAD_MATCH(this CupMatchComponent self, Role role, DData args)
        {
            return self.SendZoneCup(role, IMSGID.CMD_G2CS_ZONECUP_LOAD_MATCH, args);
        }

        public static ETTask<DData> CMD_ZONECUP_DAN_RANK(this CupMatchComponent self, Role role, DData args)
        {
            // Goes to the zone of the dan season, not the cup's, and skips SendZoneCup, so it
            // needs no open cup round.
            long season = self.GetDanSeason();
            args.Set("iid", role.ActorId);
            return Api.Zone.SendZone(season, IMSGID.CMD_G2CS_ZONECUP_DAN_RANK, args);
        }
    }
}
