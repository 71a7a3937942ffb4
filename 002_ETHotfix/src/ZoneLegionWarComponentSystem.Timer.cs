using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneLegionWarComponentLoadSystem : LoadSystem<ZoneLegionWarComponent>
    {
        public override void Load(ZoneLegionWarComponent self)
        {
            self.Timer?.SetHandler(t => self.OnTimer(t));
        }
    }

    /// <summary>
    /// The zone runs the legion war's week (LegionWarConfig's schedule) for its dists in cross mode:
    /// a play day's match takes their teams and strongholds (CMD_CS2G_ZONE_LEGIONWAR_MATCH) and pairs the
    /// teams two by two, the last of an odd count on a bye (CMD_CS2G_ZONE_LEGIONWAR_MATCH_TEAM); the
    /// day's balance tells the dists each team's result by the day's scores (CMD_CS2G_ZONE_LEGIONWAR_BALANCE:
    /// 1 won, 2 lost, 3 bye). Guessed: the teams pair in the order the dists sent them (their match
    /// scores are the dists'), a tie goes to the team that scored first (then the lower guid), and no robot strongholds are made.
    /// </summary>
    public static partial class ZoneLegionWarComponentSystem
    {
        private static void StartTimer(this ZoneLegionWarComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = LegionWarConfig.CreateTimer();
            self.Timer.SetHandler(t => self.OnTimer(t)).ConfigSkipLoop(true).ConfigSkipNode().Start();
        }

        public static async ETTask OnTimer(this ZoneLegionWarComponent self, ChainTimer timer)
        {
            int day = LegionWarState.GetDay(timer.State);
            if (self.Data == null || !LegionWarConfig.PlayDays.Contains(day))
            {
                return;
            }
            switch (LegionWarState.GetDayStep(timer.State))
            {
                case 1:
                    await self.Match(timer.GetStateTime(LegionWarState.GetDayState(day, 5)));
                    break;
                case 5:
                    await self.Balance(timer.GetNodeTime());
                    break;
            }
        }

        /// <summary>
        /// The day's teams and strongholds from the dists ("time": the day's balance), paired.
        /// </summary>
        public static async ETTask Match(this ZoneLegionWarComponent self, long time)
        {
            self.Data.Teams.Clear();
            self.Data.Points.Clear();
            self.Locks.Clear();
            Dictionary<int, DData> results = await Api.Zone.SendDistsFromZone(IMSGID.CMD_CS2G_ZONE_LEGIONWAR_MATCH, new DData("time", time));
            foreach (DData result in results?.Values ?? Enumerable.Empty<DData>())
            {
                foreach (KeyValuePair<string, object> team in result.QueryData("teams") ?? DData.Empty)
                {
                    self.Data.Teams.New(team.Key, team.Value as DData);
                }
                foreach (KeyValuePair<string, object> point in result.QueryData("points") ?? DData.Empty)
                {
                    self.Data.Points.New(point.Key, point.Value as DData);
                }
            }
            List<LegionWarTeam> teams = self.Data.Teams.Values.Cast<LegionWarTeam>().ToList();
            int count = teams.Count & ~1;
            string bye = null;
            if (count < teams.Count)
            {
                bye = teams[count].Guid;
                teams[count].Enemy = string.Empty;
            }
            for (int i = 0; i < count; i += 2)
            {
                teams[i].Enemy = teams[i + 1].Guid;
                teams[i + 1].Enemy = teams[i].Guid;
            }
            await self.Data.SaveAsync();
            await Api.Zone.SendDistsFromZone(IMSGID.CMD_CS2G_ZONE_LEGIONWAR_MATCH_TEAM, new DData("s", bye));
        }

        /// <summary>
        /// Each team's result of the day, told to the dists.
        /// </summary>
        public static async ETTask Balance(this ZoneLegionWarComponent self, long time)
        {
            List<string> guids = new List<string>();
            List<int> states = new List<int>();
            foreach (LegionWarTeam team in self.Data.Teams.Values)
            {
                LegionWarTeam enemy = string.IsNullOrEmpty(team.Enemy) ? null : self.Data.GetTeam(team.Enemy);
                bool won = enemy == null || team.Score > enemy.Score || (team.Score == enemy.Score && (team.ScoreTime, team.Guid).CompareTo((enemy.ScoreTime, enemy.Guid)) < 0);
                guids.Add(team.Guid);
                states.Add(enemy == null ? 3 : won ? 1 : 2);
            }
            await Api.Zone.SendDistsFromZone(IMSGID.CMD_CS2G_ZONE_LEGIONWAR_BALANCE, new DData("time", time, "guids", guids, "states", states));
        }
    }
}
