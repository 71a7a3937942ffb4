using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneLegionWarComponentAwakeSystem : AwakeSystem<ZoneLegionWarComponent>
    {
        public override void Awake(ZoneLegionWarComponent self)
        {
            self.Init().Coroutine();
        }
    }

    /// <summary>
    /// The zone's legion war, as its game servers ask it (the cross branches of LegionWarComponentSystem):
    /// the legions' teams with their enemies and scores, and the strongholds they hold, which an
    /// attack holds (Locks) from its check to its balance.
    /// </summary>
    public static partial class ZoneLegionWarComponentSystem
    {
        public static async ETTask Init(this ZoneLegionWarComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneLegionWar>();
            self.StartTimer();
        }

        /// <summary>
        /// The legion's battle list: its team and its enemy's.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_LEGIONWAR_GET_BATTLE_LIST_ZONE(this ZoneLegionWarComponent self, DData args)
        {
            await ETTask.CompletedTask;
            string guid = args.QueryString("guid");
            if (self.Data?.GetTeam(guid ?? "") == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            LegionWarTeam mine = self.Data.GetTeam(guid);
            LegionWarTeam enemy = string.IsNullOrEmpty(mine.Enemy) ? null : self.Data.GetTeam(mine.Enemy);
            return new DData("mine", mine.Export(), "enemy", enemy?.Export());
        }

        /// <summary>
        /// The strongholds of the legion's enemy, with the enemy's score and name (none on a bye).
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_LEGIONWAR_GET_ENEMY_POINTS(this ZoneLegionWarComponent self, DData args)
        {
            await ETTask.CompletedTask;
            LegionWarTeam mine = self.Data?.GetTeam(args.QueryString("guid") ?? "");
            if (mine == null || string.IsNullOrEmpty(mine.Enemy))
            {
                return ResponseUtil.Success;
            }
            LegionWarTeam enemy = self.Data.GetTeam(mine.Enemy);
            if (enemy == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            List<DData> points = new List<DData>();
            foreach (LegionWarPoint point in self.GetLegionPoints(enemy.Guid))
            {
                points.Add(new DData("guid", point.Guid, "power", point.Power, "lock", self.Locks.Contains(point.Guid)));
            }
            return new DData("points", points, "score", enemy.Score, "name", enemy.Name, "level", enemy.Level);
        }

        /// <summary>
        /// May the legion attack the stronghold ("pointGuid")? It must be its enemy's and not held by
        /// another attack; "lock" holds it for this one. Answers the stronghold's defence (p2), whether
        /// a robot guards it (p4: no player holds it) and its legion (p10).
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK(this ZoneLegionWarComponent self, DData args)
        {
            await ETTask.CompletedTask;
            LegionWarTeam mine = self.Data?.GetTeam(args.QueryString("guid") ?? "");
            string pointGuid = args.QueryString("pointGuid") ?? "";
            LegionWarPoint point = self.Data?.GetPoint(pointGuid);
            if (mine == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            if (point == null || string.IsNullOrEmpty(mine.Enemy) || point.Legion != mine.Enemy)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (self.Locks.Contains(pointGuid))
            {
                return ResponseUtil.CommonError("Legion_War_Point_Busy"); // the error's name guessed
            }
            if (args.QueryBoolean("lock"))
            {
                self.Locks.Add(pointGuid);
            }
            return new DData("p1", 0, "p2", point.Power, "p4", pointGuid.AppId() == 0, "p10", point.Legion);
        }

        /// <summary>
        /// A locked attack failed before its battle: the stronghold is free again.
        /// </summary>
        public static async ETTask MSG_G2CS_ZONE_LEGIONWAR_BATTLE_ERROR(this ZoneLegionWarComponent self, DData args)
        {
            self.Locks.Remove(args.QueryString("pointGuid") ?? "");
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// An attack is over ("data": the battle): the stronghold is free again and a won attack scores
        /// its target stars for the attacking legion.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_LEGIONWAR_BATTLE_BALANCE(this ZoneLegionWarComponent self, DData args)
        {
            await ETTask.CompletedTask;
            LegionWarData battle = args.Query("data") as LegionWarData;
            if (self.Data == null || battle == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            self.Locks.Remove(battle.Defender ?? "");
            LegionWarTeam team = self.Data.GetTeam(battle.AttackLegion ?? "");
            if (team != null && battle.Winner == battle.Attacker)
            {
                team.AddScore(battle.TargetStar, battle.FinishTime > 0 ? battle.FinishTime : DateMgr.Game.Now);
            }
            self.Data.SaveAsync().Coroutine();
            return new DData("score", team?.Score ?? 0);
        }

        /// <summary>
        /// The war's season is over: its teams and strongholds go.
        /// </summary>
        public static void Reset(this ZoneLegionWarComponent self)
        {
            if (self.Data == null)
            {
                return;
            }
            self.Data.Teams.Clear();
            self.Data.Points.Clear();
            self.Locks.Clear();
            self.Data.SaveAsync().Coroutine();
        }

        /// <summary>
        /// GM "setscore": every team's score goes onto the war board (20) of the war's week.
        /// </summary>
        public static async ETTask SetWarRank(this ZoneLegionWarComponent self)
        {
            if (self.Data == null)
            {
                return;
            }
            long date = self.Timer?.StartTime ?? DateMgr.Game.GetWeekStartTime();
            foreach (LegionWarTeam team in self.Data.Teams.Values)
            {
                await Api.Rank.TryInsertAsync(20, 0, team.Guid, team.Score, date, team.ScoreTime);
            }
        }
    }
}
