using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The legion's own work the legion commands call: its home server, saving, its day, its logs,
    /// its members' aids and red packets, and its legion war.
    /// </summary>
    public static partial class LegionExtension
    {
        /// <summary>
        /// Asks the legion's home server to do the command (its AZoneLegionCommand takes the legion
        /// under "_id" and the arguments under "data"); the changes it sends back ("_update") refresh
        /// this copy.
        /// </summary>
        public static async ETTask<DData> SendMaster(this Legion self, ushort msgId, DData args)
        {
            DData result = await Api.Legion.SendZoneDist(self.Guid, msgId, new DData { { "_id", self.Guid }, { "data", args } });
            if (ErrType.IsSuccess(result)) self.Refresh(result.QueryData("_update"), true);
            return result;
        }

        public static void PushZoneRole(this Legion self, string role, string type, DData data)
        {
            Api.Legion.PushZoneRole(role, type, data);
        }

        /// <summary>
        /// Sends the changes of a legion of a server in the zone to the zone's other servers (their
        /// replicas, 7204).
        /// </summary>
        public static void SyncToRemote(Legion self, bool isRemote)
        {
            if (!isRemote || !self.IsMaster) return;

            DData data = self.ExportToReplica(true);
            if (data == null || data.Count == 0) return;

            Api.Legion.PostZoneDists(7204, new DData { { "legion", self.Guid }, { "data", data } }, App.DistId);
        }

        /// <summary>
        /// The changes were sent on (or there is nobody to send them to): they are dropped; the save
        /// writes the whole legion.
        /// </summary>
        public static void Flush(this Legion self)
        {
            if (self.IsDirty) self.ExportToUpdate();
        }

        public static void Save(this Legion self)
        {
            self.FlushAsync().Coroutine();
        }

        /// <summary>
        /// Saves the legion: each object's data under the legion's key and its DataKey (what
        /// Database.LoadLegionDataAsync reads back).
        /// </summary>
        public static async ETTask FlushAsync(this Legion self)
        {
            self.WaitForSave = false;
            await Database.Instance.RemoveFieldsAsync(Redis.COMMON, self.Guid, self); // a member gone
            DData data = self.ExportToDbase();
            var keys = new string[data.Count];
            var vals = new DData[data.Count];
            int index = 0;
            foreach (var pair in data)
            {
                keys[index] = RedisConst.GenerateKey(self.Guid, pair.Key);
                vals[index] = pair.Value as DData;
                ++index;
            }
            await Redis.COMMON.SaveDDataAsync(keys, vals);
        }

        /// <summary>
        /// A new day (once a day, on load and on the daily event): a boss beaten the day before
        /// gives way to the next difficulty, the day's activity, help and boss damage start again,
        /// and the travelling merchant brings a new gift (as the REPL's FixLegionBargain picks it).
        /// </summary>
        public static void Update(this Legion self)
        {
            int today = DateMgr.Game.GetLocalDay();
            if (self.Daily.Day == today) return;

            int days = self.Daily.Day == 0 ? 1 : today - self.Daily.Day;
            self.Daily.Day = today;
            if (!self.IsMaster) return;

            var boss = LegionBossConfigCategory.Instance.GetConfig(self.Boss.Difficulty);
            if (boss != null && self.Boss.BossHp >= boss.Hp && LegionBossConfigCategory.Instance.GetConfig(self.Boss.Difficulty + 1) != null)
            {
                self.Boss.Difficulty += 1;
            }
            if (self.Boss.BossHp != 0) self.Boss.BossHp = 0;

            LegionProfile profile = self.Profile;
            profile.BeforeYesterdayActive = days == 1 ? profile.YesterdayActive : days == 2 ? profile.TodayActive : 0;
            profile.YesterdayActive = days == 1 ? profile.TodayActive : 0;
            profile.TodayActive = 0;

            foreach (LegionAid aid in self.Aids.Values)
            {
                if (aid.TodayProgress != 0) aid.TodayProgress = 0;
            }

            Dictionary<int, int> gifts = LegionBargainConfigCategory.Instance.GetKeysByLevel(self.Level);
            if (gifts.Count > 0)
            {
                self.BargainInfo.GiftId = RandomX.I.Select(gifts);
                self.BargainInfo.BuyCost = LegionBargainConfigCategory.Instance.Get(self.BargainInfo.GiftId).Price;
                self.BargainInfo.BargainData = new DData();
            }
        }

        /// <summary>
        /// The legion as the search, its view and its chat show it; State tells the role looking at it
        /// (1 applied, 2 member; guessed).
        /// </summary>
        public static LegionFigure BuildFigure(this Legion self, string player = null)
        {
            LegionProfile profile = self.Profile;
            return new LegionFigure
            {
                Guid = self.Guid,
                Name = self.Name ?? "",
                Icon = self.Icon,
                Level = self.Level,
                Exp = (int) profile.Exp,
                Count = self.MemberCount,
                Slogan = profile.Slogan ?? "",
                NeedAuth = profile.NeedAuth,
                AuthPower = profile.AuthPower,
                State = player == null ? 0 : self.IsMember(player) ? 2 : self.IsApplicant(player) ? 1 : 0,
                Dist = self.Dist,
            };
        }

        /// <summary>
        /// The figure the zone keeps of the legion (its boards read "level"): its profile with its
        /// member count and power.
        /// </summary>
        public static DData ExportFigure(Legion self)
        {
            DData data = self.Profile.Dump(2);
            data.Set("count", self.MemberCount);
            data.Set("power", self.GetMemberPower());
            return data;
        }

        /// <summary>
        /// Writes the entry (its arguments under "args") to the legion's log of the type.
        /// </summary>
        public static void Record(this Legion self, string type, params object[] args)
        {
            var handler = SingleComponent<LegionComponent>.Instance.GetLogHandler(type) as ALegionLogHandler;
            handler?.Write(self, new DData("args", new List<object>(args ?? Array.Empty<object>())));
        }

        /// <summary>
        /// 军团动态: who (a Role or its guid) did what (LegionNews) with what.
        /// </summary>
        public static void RecordNews(this Legion self, object role, int type, params object[] args)
        {
            string guid = role is Role r ? r.Guid : role as string;
            var handler = SingleComponent<LegionComponent>.Instance.GetLogHandler("p1") as ALegionLogHandler;
            handler?.Write(self, new DData { { "type", type }, { "role", guid }, { "args", new List<object>(args ?? Array.Empty<object>()) } });
        }

        /// <summary>
        /// 互助日志: who helped whose call of the type.
        /// </summary>
        public static void RecordAidLog(this Legion self, int type, string helper, string owner)
        {
            var handler = SingleComponent<LegionComponent>.Instance.GetLogHandler("p2") as ALegionLogHandler;
            handler?.Write(self, new DData { { "type", type }, { "n", helper }, { "t", owner } });
        }

        /// <summary>
        /// 军团战日志: the battle and the guid of its record (BattleRecordSystem.RecordLegionWar).
        /// </summary>
        public static void RecordWarLog(this Legion self, LegionWarData battle, string record)
        {
            if (battle == null) return;

            var handler = SingleComponent<LegionComponent>.Instance.GetLogHandler("p3") as ALegionLogHandler;
            handler?.Write(self, new DData
            {
                { "atk", battle.Attacker }, { "al", battle.AttackLegion }, { "def", battle.Defender }, { "dl", battle.DefendLegion },
                { "win", battle.Winner }, { "star", battle.TargetStar }, { "robot", battle.IsRobot }, { "rec", record }, { "time", battle.FinishTime },
            });
        }

        /// <summary>
        /// The member leaves (its news written unless the whole legion is dismissed); false for one
        /// who is no member.
        /// </summary>
        public static bool Quit(this Legion self, string role, bool record)
        {
            if (!self.Members.Remove(role)) return false;

            if (record) self.RecordNews(role, LegionNews.Quit);
            return true;
        }

        /// <summary>
        /// Whether the legion is full at its level (a level without a member cap has none).
        /// </summary>
        public static bool IsFull(this Legion self)
        {
            var config = LegionLevelConfigCategory.Instance.Get(self.Level);
            return config != null && config.MaxMember > 0 && self.MemberCount >= config.MaxMember;
        }

        /// <summary>
        /// Whether the icon is open at the legion's level (icons 1 to the level's count).
        /// </summary>
        public static bool HasIcon(this Legion self, int icon)
        {
            var config = LegionLevelConfigCategory.Instance.Get(self.Level);
            return config != null && icon >= 1 && icon <= config.Icon;
        }

        /// <summary>
        /// Donated experience raises the legion's level while its level's row asks no more.
        /// </summary>
        public static void AddExp(this Legion self, long exp, string role)
        {
            if (exp <= 0) return;

            LegionProfile profile = self.Profile;
            long total = profile.Exp + exp;
            int level = profile.Level;
            var config = LegionLevelConfigCategory.Instance.Get(level);
            while (config != null && config.Exp > 0 && total >= config.Exp && LegionLevelConfigCategory.Instance.Get(level + 1) != null)
            {
                total -= config.Exp;
                config = LegionLevelConfigCategory.Instance.Get(++level);
            }
            profile.Exp = total;
            if (level != profile.Level) profile.Level = level;
        }

        /// <summary>
        /// Whether nobody of the legion has been online for a week (as the scan's abandoned legions;
        /// guessed): leaving it costs no waiting before joining another.
        /// </summary>
        public static bool IsInactive(this Legion self)
        {
            long time = DateMgr.Game.Now;
            foreach (LegionMember member in self.Members.Values)
            {
                if (member.GetOfflineTimeAgo(time) <= 604800) return false;
            }
            return true;
        }

        /// <summary>
        /// Whether a battle of the legion war in which the legion attacks or defends is running.
        /// </summary>
        public static bool HasPlayingWar(this Legion self)
        {
            var war = SingleComponent<LegionWarComponent>.Instance;
            if (war == null) return false;

            foreach (LegionWarData battle in war.Battles.Values)
            {
                if (!battle.IsFinish && (battle.AttackLegion == self.Guid || battle.DefendLegion == self.Guid)) return true;
            }
            return false;
        }

        /// <summary>
        /// The member's boss damage goes on the boss and on the day's boss board of the difficulty.
        /// </summary>
        public static async ETTask TryBalanceLegionBoss(this Legion self, string role, long damage, long hp)
        {
            if (damage <= 0) return;

            self.Boss.BossHp = Math.Min(hp, self.Boss.BossHp + damage);
            await LegionSystem.IncrementBossRankAsync(SingleComponent<LegionComponent>.Instance, self.Guid, self.Boss.Difficulty, role, damage);
        }

        /// <summary>
        /// Draws the member's share of the red packet (one not yet drawn) and keeps it under the member.
        /// </summary>
        public static int RandomAndSetRedPacketReward(this Legion self, LegionRedPacket info, string role)
        {
            int count = LegionRedPacketRandomConfigCategory.Instance.Get(info.RandomId).RandomList.Length;
            DData drawn = info.PlayerData ?? new DData();
            var free = new List<int>(count);
            for (int i = 0; i < count; ++i) free.Add(i);
            foreach (var pair in drawn) free.Remove(Convert.ToInt32(pair.Value));

            int index = free.Count > 0 ? RandomX.I.SelectItem(free) : 0;
            drawn.Set(role, index);
            info.PlayerData = drawn;
            return index;
        }

        /// <summary>
        /// The day's war is settled: the box opens from now, and a win counts.
        /// </summary>
        public static void BalanceLegionWar(this Legion self, bool win, long time)
        {
            LegionWarInfo war = self.LegionWar;
            war.IsBalance = true;
            war.BalanceTime = time;
            war.LastWin = win;
            if (win) war.WinTimes += 1;
        }

        /// <summary>
        /// A legion without an opponent wins the day (guessed).
        /// </summary>
        public static void BalanceLegionWarBye(this Legion self, long time)
        {
            self.LegionWar.Bye = true;
            self.BalanceLegionWar(true, time);
        }

        /// <summary>
        /// The week's rank goes into the legion's war log (the weekly rewards' rule is not known here).
        /// </summary>
        public static void BalanceLegionWarWeekly(this Legion self, int rank, long time)
        {
            var handler = SingleComponent<LegionComponent>.Instance.GetLogHandler("p3") as ALegionLogHandler;
            handler?.Write(self, new DData { { "rank", rank }, { "time", time } });
        }

        /// <summary>
        /// A new war: the strongholds and the day's war data go; the wins stay (the legion's war
        /// achievements count them).
        /// </summary>
        public static void TryResetLegionWar(this Legion self)
        {
            if (!self.Points.IsEmpty) self.Points.Clear();

            LegionWarInfo war = self.LegionWar;
            if (war.Count == 0) return;

            int wins = war.WinTimes;
            war.Clear();
            if (wins != 0) war.WinTimes = wins;
        }

        /// <summary>
        /// The legion's strongholds by guid, each with its defender's figure ("figure") for a player's.
        /// </summary>
        public static async ETTask<DData> GetPointsData(this Legion self)
        {
            DData points = new DData(self.Points.Count);
            var players = new List<string>();
            foreach (LegionPoint point in self.Points.Values)
            {
                points.Set(point.Guid, point.Dump(1));
                if (!point.IsRobot) players.Add(point.Guid);
            }
            await Api.Figure.ResolveAsync(players, (data, key, figure) => data.QueryData(key)?.Set("figure", figure), points);
            return points;
        }
    }
}
