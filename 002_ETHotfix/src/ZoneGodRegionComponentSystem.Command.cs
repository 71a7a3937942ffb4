using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneGodRegionComponentAwakeSystem : AwakeSystem<ZoneGodRegionComponent>
    {
        public override void Awake(ZoneGodRegionComponent self)
        {
            self.Init().Coroutine();
        }
    }

    /// <summary>
    /// The god region's commands on the zone: its ranked seats (1 best), which a player takes by
    /// beating the holder (or an empty seat's guard), and the courts of the seat holders (hosts): the
    /// players ask to guard a host, the host takes or refuses them, they bless it. The number of seats
    /// and the court rules show in no file and are guessed (SeatCount seats; a player guards one court).
    /// </summary>
    public static partial class ZoneGodRegionComponentSystem
    {
        private const int SeatCount = 10;

        public static async ETTask Init(this ZoneGodRegionComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneGod>();
            self.StartTimer();
        }

        private static DData GetCourt(this ZoneGodRegionComponent self, string guid)
        {
            return guid == null ? null : self.Data.Courts.GetData(guid);
        }

        private static DData GetOrAddCourt(this ZoneGodRegionComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            DData court = self.GetCourt(guid) ?? new DData();
            if (args.ContainsKey("name"))
            {
                court.Set("n", args.QueryString("name"));
                court.Set("p", args.QueryLong("power"));
                court.Set("d", args.QueryInt("dist"));
            }
            self.Data.Courts.SetData(guid, court);
            return court;
        }

        private static void SaveCourt(this ZoneGodRegionComponent self, string guid, DData court)
        {
            self.Data.Courts.SetData(guid, court);
            self.Data.SaveAsync().Coroutine();
        }

        private static string GetHolder(this ZoneGodRegionComponent self, int rank)
        {
            foreach (var pair in self.Data.Regions.GetReadOnlyData())
            {
                if (self.Data.Regions.GetInt(pair.Key) == rank)
                {
                    return pair.Key;
                }
            }
            return null;
        }

        private static DData ExportSeat(this ZoneGodRegionComponent self, int rank)
        {
            string guid = self.GetHolder(rank);
            DData court = self.GetCourt(guid);
            return new DData("rank", rank, "guid", guid, "name", court?.QueryString("n"), "power", court?.QueryLong("p") ?? 0, "robot", guid == null);
        }

        private static List<DData> ExportSeats(this ZoneGodRegionComponent self, int count)
        {
            List<DData> list = new List<DData>(count);
            for (int rank = 1; rank <= count; rank++)
            {
                list.Add(self.ExportSeat(rank));
            }
            return list;
        }

        private static DData NotReady()
        {
            return ResponseUtil.CommonError("NotOpen");
        }

        public static async ETTask<DData> CMD_G2CS_GODREGION_GET_TOP3(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            return self.Data == null ? NotReady() : new DData("list", self.ExportSeats(3));
        }

        public static async ETTask<DData> CMD_G2CS_GODREGION_GET_ALL(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            return new DData("list", self.ExportSeats(SeatCount), "rank", self.Data.Regions.GetRank(args.QueryString("guid")));
        }

        /// <summary>
        /// A player ("guid") may fight for a better seat ("rank") than its own, one battle at a time per
        /// seat: the seat is busy until the battle is over or removed. Answers the seat's holder.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_CHECK_BATTLE(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            int rank = args.QueryInt("rank");
            string guid = args.QueryString("guid");
            int mine = self.Data.Regions.GetRank(guid);
            if (rank < 1 || rank > SeatCount || (mine > 0 && mine <= rank))
            {
                return ResponseUtil.CommonError("GodRegion_Rank_Error"); // the error's name guessed
            }
            if (self.BusyList.Contains(rank))
            {
                return ResponseUtil.CommonError("GodRegion_In_Battle"); // the error's name guessed
            }
            self.BusyList.Add(rank);
            self.GetOrAddCourt(args);
            self.Data.SaveAsync().Coroutine();
            return self.ExportSeat(rank);
        }

        public static async ETTask MSG_G2CS_GODREGION_REMOVE_BATTLE(this ZoneGodRegionComponent self, DData args)
        {
            self.BusyList.Remove(args.QueryInt("rank"));
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// The battle for a seat is over: on a win the player takes the seat and its holder the
        /// player's old seat (none when it had none). Answers the player's seat.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_BATTLE_OVER(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            int rank = args.QueryInt("rank");
            if (self.Data == null || !self.BusyList.Remove(rank))
            {
                return ResponseUtil.CommonError("Battle_Data_Expired");
            }
            string guid = args.QueryString("guid");
            bool win = args.QueryBoolean("win");
            string holder = self.GetHolder(rank);
            if (win)
            {
                int mine = self.Data.Regions.GetRank(guid);
                if (holder != null)
                {
                    if (mine > 0)
                    {
                        self.Data.Regions.SetInt(holder, mine);
                    }
                    else
                    {
                        self.Data.Regions.Remove(holder);
                    }
                }
                self.Data.Regions.SetInt(guid, rank);
            }
            long id = IdGenerater.GenerateId();
            self.Battles[id] = new ZoneGodRegionBattle
            {
                Id = id, Attacker = RadixHelper.UID(guid), AtkName = args.QueryString("name"), AtkPower = args.QueryLong("power"),
                Defender = holder == null ? 0 : RadixHelper.UID(holder), DefRank = rank, IsWin = win, IsRobot = holder == null,
                ExpiredTime = DateMgr.Game.Now + 86400,
            };
            self.Data.SaveAsync().Coroutine();
            return new DData("win", win, "rank", self.Data.Regions.GetRank(guid));
        }

        /// <summary>
        /// A host's court ("host"): its seat, its guards and how many ask to join.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_HOST_DATA(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            string host = args.QueryString("host") ?? args.QueryString("guid");
            DData court = self.GetCourt(host);
            return new DData("host", host, "rank", self.Data.Regions.GetRank(host), "name", court?.QueryString("n"),
                "guards", court?.QueryStringList("g") ?? new List<string>(), "requests", court?.QueryStringList("r")?.Count ?? 0,
                "auto", court?.QueryBoolean("a") ?? false, "bless", court?.QueryInt("b") ?? 0);
        }

        /// <summary>
        /// The player's own part of the courts: the host it guards and the hosts it asked.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_HOST_ALL_DATA(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            string guid = args.QueryString("guid");
            List<string> asked = new List<string>();
            foreach (var pair in self.Data.Courts.GetReadOnlyData())
            {
                if ((pair.Value as DData)?.QueryStringList("r")?.Contains(guid) == true)
                {
                    asked.Add(pair.Key);
                }
            }
            return new DData("host", self.GetCourt(guid)?.QueryString("h"), "asked", asked, "rank", self.Data.Regions.GetRank(guid));
        }

        /// <summary>
        /// The guards of a host's court ("host").
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_TO_GUARD(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            return new DData("guards", self.GetCourt(args.QueryString("host"))?.QueryStringList("g") ?? new List<string>());
        }

        /// <summary>
        /// The player asks to guard a host's court: at most "max" asks at a time; a court that takes
        /// requests at once ("a") takes the player.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_REQUEST_GRAYER(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            string guid = args.QueryString("guid");
            string host = args.QueryString("host");
            DData court = self.GetCourt(host);
            if (court == null || host == guid || self.Data.Regions.GetRank(host) <= 0)
            {
                return ResponseUtil.CommonError("GodRegion_Host_Error"); // the error's name guessed
            }
            DData asked = await self.CMD_G2CS_GODREGION_HOST_ALL_DATA(args);
            if (asked.QueryStringList("asked").Count >= args.QueryInt("max", 1))
            {
                return ResponseUtil.CommonError("GodRegion_Request_Max"); // the error's name guessed
            }
            self.GetOrAddCourt(args);
            if (court.QueryBoolean("a"))
            {
                self.JoinCourt(host, guid);
                return new DData("host", host, "join", true);
            }
            List<string> requests = court.QueryStringList("r") ?? new List<string>();
            if (!requests.Contains(guid))
            {
                requests.Add(guid);
            }
            court.Set("r", requests);
            self.SaveCourt(host, court);
            return new DData("host", host, "join", false);
        }

        /// <summary>
        /// The guard leaves the court it guarded and joins the host's; its asks elsewhere stay.
        /// </summary>
        private static void JoinCourt(this ZoneGodRegionComponent self, string host, string guid)
        {
            DData guard = self.GetCourt(guid) ?? new DData();
            DData old = self.GetCourt(guard.QueryString("h"));
            if (old != null)
            {
                List<string> guards = old.QueryStringList("g") ?? new List<string>();
                guards.Remove(guid);
                old.Set("g", guards);
                self.SaveCourt(guard.QueryString("h"), old);
            }
            DData court = self.GetCourt(host);
            List<string> list = court.QueryStringList("g") ?? new List<string>();
            List<string> requests = court.QueryStringList("r") ?? new List<string>();
            requests.Remove(guid);
            if (!list.Contains(guid))
            {
                list.Add(guid);
            }
            court.Set("g", list);
            court.Set("r", requests);
            self.SaveCourt(host, court);
            guard.Set("h", host);
            self.SaveCourt(guid, guard);
        }

        /// <summary>
        /// The host's waiting asks.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_HOST_REQUEST(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            return new DData("requests", self.GetCourt(args.QueryString("guid"))?.QueryStringList("r") ?? new List<string>());
        }

        /// <summary>
        /// The host sets whether its court takes asks at once ("auto").
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_HOST_REQUEST_SETING(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            string guid = args.QueryString("guid");
            DData court = self.GetOrAddCourt(args);
            court.Set("a", args.QueryBoolean("auto"));
            self.SaveCourt(guid, court);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE(this ZoneGodRegionComponent self, DData args)
        {
            return await self.Answer(args.QueryString("guid"), args.QueryString("target"), true);
        }

        public static async ETTask<DData> CMD_G2CS_GODREGION_REQUEST_GRAYER_REFUES(this ZoneGodRegionComponent self, DData args)
        {
            return await self.Answer(args.QueryString("guid"), args.QueryString("target"), false);
        }

        /// <summary>
        /// The host takes ("agree") or refuses every waiting ask.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL(this ZoneGodRegionComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            List<string> requests = self.GetCourt(guid)?.QueryStringList("r") ?? new List<string>();
            foreach (string target in requests.ToArray())
            {
                await self.Answer(guid, target, args.QueryBoolean("agree"));
            }
            return ResponseUtil.Success;
        }

        private static async ETTask<DData> Answer(this ZoneGodRegionComponent self, string host, string target, bool agree)
        {
            await ETTask.CompletedTask;
            DData court = self.Data == null ? null : self.GetCourt(host);
            List<string> requests = court?.QueryStringList("r");
            if (requests == null || !requests.Contains(target))
            {
                return ResponseUtil.CommonError("GodRegion_Request_Error"); // the error's name guessed
            }
            if (agree)
            {
                self.JoinCourt(host, target);
            }
            else
            {
                requests.Remove(target);
                court.Set("r", requests);
                self.SaveCourt(host, court);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// The player withdraws its ask to a host ("host").
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_REQUEST_GRAYER_CANCEL(this ZoneGodRegionComponent self, DData args)
        {
            return await self.Answer(args.QueryString("host"), args.QueryString("guid"), false);
        }

        /// <summary>
        /// A guard blesses the host it guards (a count on the host's court).
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_OVER_BLESSING(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            string host = self.Data == null ? null : self.GetCourt(args.QueryString("guid"))?.QueryString("h");
            DData court = self.GetCourt(host);
            if (court == null)
            {
                return ResponseUtil.CommonError("GodRegion_Host_Error");
            }
            court.Set("b", court.QueryInt("b") + 1);
            self.SaveCourt(host, court);
            return new DData("host", host, "bless", court.QueryInt("b"));
        }

        /// <summary>
        /// What the god region shows the player: its seat, the host it guards and the top seats.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_GET_SHOW_DATA(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            string guid = args.QueryString("guid");
            return new DData("rank", self.Data.Regions.GetRank(guid), "host", self.GetCourt(guid)?.QueryString("h"), "top", self.ExportSeats(3));
        }

        /// <summary>
        /// The host's reward of the day: its seat's row of GodRegionHostRewardConfig, and whether it was taken.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_SHOW_HOST_REWARD(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            string guid = args.QueryString("guid");
            int rank = self.Data.Regions.GetRank(guid);
            GodRegionHostRewardConfig config = rank > 0 ? GodRegionHostRewardConfigCategory.Instance?.Get(rank) : null;
            long today = DateMgr.Game.GetDayStartTime(DateMgr.Game.Now);
            return new DData("rank", rank, "gold", config?.GlodNum ?? 0, "taken", self.GetCourt(guid)?.QueryLong("w") == today);
        }

        /// <summary>
        /// The host takes its reward of the day (once a day); the game server gives it.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_GET_HOST_REWARD(this ZoneGodRegionComponent self, DData args)
        {
            DData reward = await self.CMD_G2CS_GODREGION_SHOW_HOST_REWARD(args);
            if (!reward.IsSuccess() || reward.QueryInt("gold") <= 0 || reward.QueryBoolean("taken"))
            {
                return ResponseUtil.CommonError("Activity_Bonused");
            }
            string guid = args.QueryString("guid");
            DData court = self.GetCourt(guid) ?? new DData();
            court.Set("w", DateMgr.Game.GetDayStartTime(DateMgr.Game.Now));
            self.SaveCourt(guid, court);
            return reward;
        }

        /// <summary>
        /// The player's name, power and dist brought up to date on the zone; answers its seat.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_GODREGION_SYNC_DATA(this ZoneGodRegionComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (self.Data == null)
            {
                return NotReady();
            }
            string guid = args.QueryString("guid");
            self.SaveCourt(guid, self.GetOrAddCourt(args));
            return new DData("rank", self.Data.Regions.GetRank(guid));
        }

        /// <summary>
        /// The GM's reset of the god region (repair_data): no seat held, no court, no battle.
        /// </summary>
        public static void Reset(this ZoneGodRegionComponent self)
        {
            self.BusyList.Clear();
            self.Battles.Clear();
            if (self.Data != null)
            {
                self.Data.Regions.Clear();
                self.Data.Courts.Clear();
                self.Data.SaveAsync().Coroutine();
            }
        }
    }
}
