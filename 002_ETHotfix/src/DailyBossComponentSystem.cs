/*
 * Keeps the current boss round, the start time from DailyBossConfig.GetBossStartTime(-1), in
 * Version and copies it into each role's DailyBossInfo. The daily event and backward time shifts
 * call UpdateVersion, which broadcasts Sync to all players only when the round changes. ResetAsync
 * drops both rankings for the old round before moving on. Sync also runs on world entry.
 * TryAddDamageAsync records one battle: it caps damage, counts the attempt, pays floor rewards,
 * reports to the zone, and, unless sweeping, updates bests and rankings.
 */
using ETModel;

namespace ETHotfix
{
    public static class DailyBossComponentSystem
    {
        [Event("Daily")]
        public class Event_DailyBoss_Day : AEvent
        {
            public override void Run()
            {
                // The daily event fires in every app; the boss's round is kept on the game servers.
                SingleComponent<DailyBossComponent>.Instance?.OnDailyEvent();
            }
        }

        public static void Awake(this DailyBossComponent self)
        {
            self.Version = DailyBossConfig.GetBossStartTime(-1);
        }

        public static async ETTask ResetAsync(this DailyBossComponent self)
        {
            // Both rankings are dropped under the old Version, so this must run before
            // UpdateVersion replaces it.
            await Api.Rank.DropAsync(RankKey.DailyBossFirst, self.Version);
            await Api.Rank.DropAsync(RankKey.ZoneBossFirst, self.Version);
            self.UpdateVersion();
        }

        public static void Broadcast(this DailyBossComponent self)
        {
            SingleComponent<PlayerComponent>.Instance.BroadcastAction(role => Sync(self, role), "DailyBossInfo");
        }

        public static void Sync(this DailyBossComponent self, Role role)
        {
            long version = self.Version;
            // A Version of zero or less means no round is set, and the role is left untouched.
            if (version <= 0) return;

            var info = role.DailyBossInfo;
            if (info.StartTime <= 0)
            {
                info.StartTime = version;
                // 注意：不能在StartTime从0更新为有效值时清理库存，否则会错误清理掉之前清不干净的奖励
                // 不过如果因为Bug导致数据同步后发不了奖励，那么这里就是突破口了
                if (info.BalanceTime > 0)
                {
                    var test = DailyBossConfig.ToBalanceTime(version);
                    if (info.BalanceTime != test) info.UpdateInfo(); // 周一以后的同步，都不会走上下班日志，因此这里单独写一次
                    info.BalanceTime = 0;
                }
            }
            else if (info.StartTime != version)
            {
                info.StartTime = version;
                info.UpdateInfo();
            }
        }

        public static async ETTask TryAddDamageAsync(this DailyBossComponent self, Role role, int step, long damage, bool isSweep = false)
        {
            var bossInfo = role.DailyBossInfo;

            // 单场伤害不能超过血量总和
            var totalHp = DailyBossConfigCategory.Instance.GetTotalHp();
            // A totalHp of zero or less turns the cap off; with totalHp 1000, damage 1500 is
            // logged and cut to 1000.
            if (totalHp > 0 && damage > totalHp)
            {
                Log.Error($"[魔物通缉]玩家[{role.Name}-{role.Guid}]单场伤害[{damage}]超过理论上限[{totalHp}]，已截断，请检查");
                damage = totalHp;
            }

            // 先加次数，免得同时开启多个战斗导致伤害扣了次数没加
            bossInfo.AccuDamage += damage;
            bossInfo.BattleUse++;

            role.AddTaskRecord(TaskTarget.DailyBossBattle);
            role.AddWeeklyTaskProg(WeeklyTaskTarget.DailyBoss);
            role.AddThemeProg(ThemeTarget.DailyBossBattle);

            // 每清理一层给个奖励
            for (var i = 1; i <= step; i++)
            {
                var stepConf = DailyBossConfigCategory.Instance.GetConfig(i);
                if (stepConf == null) break;
                var reward = stepConf.Reward;
                // Reward is read as flat pairs, so [a, b, c, d] makes two GiveBonus calls, (a, b)
                // and (c, d).
                for (var j = 0; j < reward.Length; j += 2)
                {
                    role.GiveBonus(reward[j], reward[j + 1], "每日Boss");
                }
            }

            Api.Zone.PostZone(self.Version, OpCode.BossIncrease, new DData("damage", damage, "version", self.Version));

            // Sweeps count and pay but leave best floor, best damage and rankings alone.
            if (!isSweep)
            {
                if (bossInfo.BossStep < step) bossInfo.BossStep = step;
                // Only a new personal best is ranked, dated by the role's StartTime; the zone
                // ranking also needs IsZoneOpen(App.OpenTime).
                if (bossInfo.BossDamage < damage)
                {
                    bossInfo.BossDamage = damage;
                    await Api.Rank.TryInsertAsync(role, RankKey.DailyBossFirst, damage, rankDate: bossInfo.StartTime);
                    if (bossInfo.IsZoneOpen(App.OpenTime)) await Api.Rank.TryInsertAsync(role, RankKey.ZoneBossFirst, damage, rankDate: bossInfo.StartTime);
                }
                DA.LogDailyBoss(role, UniqueActive.DailyBossBattle, new DData("damage", damage));
            }
            else
            {
                DA.LogDailyBoss(role, UniqueActive.DailyBossSweep);
            }
        }

        public static void OnShiftTime(this DailyBossComponent self, bool backward)
        {
            if (backward) self.UpdateVersion();
        }

        public static void OnDailyEvent(this DailyBossComponent self)
        {
            self.UpdateVersion();
        }

        private static void UpdateVersion(this DailyBossComponent self)
        {
            var version = DailyBossConfig.GetBossStartTime(-1);
            // Nothing is broadcast when the start time is unchanged, so repeated daily events
            // within one round send nothing.
            if (self.Version != version)
            {
                self.Version = version;
                self.Broadcast();
            }
        }
    }
}
