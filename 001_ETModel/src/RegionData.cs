/*
 * Immutable records for the region survey feature: a per-day refresh ledger, a reward snapshot and
 * a task. Every change returns a new instance, and every construction path validates its input and
 * throws rather than clamping. Each type round-trips through ToData and FromData, and FromData
 * rebuilds the object through the same factories and checks, so stored data that break a rule fail
 * to load. A task moves from Ready to Running through Start and to ClaimedToday through
 * MarkClaimed. Claimable is never stored; GetState derives it from the time.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>逐日额度只记录“额度日”和“额度日已用计数”。</summary>
    public sealed class RegionSurveyRefreshData
    {
        public int Day { get; }
        public long FreeUsed { get; }
        public long PaidUsed { get; }

        public RegionSurveyRefreshData(int day, long freeUsed = 0, long paidUsed = 0)
        {
            if (day <= 0 || freeUsed < 0 || paidUsed < 0) throw new ArgumentOutOfRangeException(nameof(day), "调查日期及刷新计数无效。");
            Day = day; FreeUsed = freeUsed; PaidUsed = paidUsed;
        }

        /// <summary>
        /// Rolls forward but never back. With Day 5, ForDay(6) returns a new record for day 6 with
        /// both counts at 0, while ForDay(5) or ForDay(4) returns this record unchanged.
        /// </summary>
        public RegionSurveyRefreshData ForDay(int today)
        {
            if (today <= 0) throw new ArgumentOutOfRangeException(nameof(today));
            return today <= Day ? this : new RegionSurveyRefreshData(today);
        }

        /// <summary>
        /// Validates every price even when a free refresh is still left. With freeLimit 2 and
        /// prices [10, 20, 50], FreeUsed 1 gives 0, and FreeUsed 2 with PaidUsed 0 gives 10.
        /// PaidUsed 3 or more keeps charging the highest price, 50.
        /// </summary>
        public int GetPrice(int freeLimit, int[] prices)
        {
            if (freeLimit < 0 || prices == null || prices.Length == 0) throw new ArgumentException("调查免费次数和付费价格数组必须有效。");
            int max = 0;
            foreach (var p in prices) { if (p <= 0) throw new ArgumentOutOfRangeException(nameof(prices), "付费刷新价格必须为正数。"); max = Math.Max(max, p); }
            if (FreeUsed < freeLimit) return 0;
            return PaidUsed < prices.Length ? prices[PaidUsed] : max;
        }

        /// <summary>
        /// Counts against the slot that GetPrice picks; because every price must be positive, a
        /// price of 0 can only mean a free slot. Use keeps Day as it is, so counts start over only
        /// if ForDay was applied first. checked makes an overflowing count throw.
        /// </summary>
        public RegionSurveyRefreshData Use(int freeLimit, int[] prices)
            => GetPrice(freeLimit, prices) == 0 ? new RegionSurveyRefreshData(Day, checked(FreeUsed + 1), PaidUsed) : new RegionSurveyRefreshData(Day, FreeUsed, checked(PaidUsed + 1));

        public DData ToData() => new DData("day", Day, "free", FreeUsed, "paid", PaidUsed);

        /// <summary>
        /// All three keys must exist, and the values then pass the constructor's range checks
        /// again.
        /// </summary>
        public static RegionSurveyRefreshData FromData(DData data)
        {
            if (data == null || !data.ContainsKey("day") || !data.ContainsKey("free") || !data.ContainsKey("paid")) throw new InvalidOperationException("区域调查刷新账本字段缺失。");
            return new RegionSurveyRefreshData(data.QueryInt("day"), data.QueryLong("free"), data.QueryLong("paid"));
        }
    }

    public sealed class RegionSurveyRewardSnapshot
    {
        /// <summary>
        /// Bonuses are in units of 1/10000, so 2500 means +25%.
        /// </summary>
        public const int PercentScale = 10000;
        private readonly int[] m_ItemIds;
        private readonly long[] m_BaseAmounts;
        private readonly long[] m_FinalAmounts;
        private readonly int[] m_HeroBonuses;

        /// <summary>
        /// Getters return copies, and the constructor copies its arrays too, so no caller can
        /// change a snapshot after it is built.
        /// </summary>
        public int[] ItemIds => (int[])m_ItemIds.Clone();
        public long[] BaseAmounts => (long[])m_BaseAmounts.Clone();
        public long[] FinalAmounts => (long[])m_FinalAmounts.Clone();
        public int[] HeroBonuses => (int[])m_HeroBonuses.Clone();
        public int ShapeBonus { get; }
        public int ClueBonus { get; }
        public int PrivilegeBonus { get; }
        public int AppliedBonus { get; }
        public int BonusCap { get; }
        public RegionSurveyRoundMode RoundMode { get; }

        private RegionSurveyRewardSnapshot(int[] itemIds, long[] baseAmounts, long[] finalAmounts, int[] heroBonuses, int shapeBonus, int clueBonus, int privilegeBonus, int appliedBonus, int bonusCap, RegionSurveyRoundMode roundMode)
        {
            m_ItemIds = (int[])itemIds.Clone(); m_BaseAmounts = (long[])baseAmounts.Clone(); m_FinalAmounts = (long[])finalAmounts.Clone(); m_HeroBonuses = (int[])heroBonuses.Clone();
            ShapeBonus = shapeBonus; ClueBonus = clueBonus; PrivilegeBonus = privilegeBonus; AppliedBonus = appliedBonus; BonusCap = bonusCap; RoundMode = roundMode;
        }

        /// <summary>
        /// Sums the shape, clue, privilege and four hero bonuses in a long, caps the sum at
        /// bonusCap, then scales each base amount by (10000 + applied) / 10000 in decimal. For
        /// example, shape 1000, clue 500 and heroes [200, 200, 0, 0] give 1900, which a cap of 1500
        /// reduces to 1500. A base of 3 then becomes 3.45, which Floor makes 3, Ceiling 4 and
        /// NearestAwayFromZero 3. A base of 1 with a bonus of 5000 gives 1.5, which
        /// NearestAwayFromZero rounds to 2.
        /// </summary>
        public static RegionSurveyRewardSnapshot Calculate(int[] itemIds, long[] baseAmounts, int[] heroBonuses, int shapeBonus, int clueBonus, int privilegeBonus, int bonusCap, RegionSurveyRoundMode roundMode)
        {
            if (itemIds == null || baseAmounts == null || itemIds.Length == 0 || itemIds.Length != baseAmounts.Length) throw new ArgumentException("区域调查奖励 ID 与数量必须非空且一一对应。");
            if (heroBonuses == null || heroBonuses.Length != RegionSurveyTaskData.HeroCount) throw new ArgumentException("区域调查必须提供四名英雄的加成。");
            if (shapeBonus < 0 || clueBonus < 0 || privilegeBonus < 0 || bonusCap < 0) throw new ArgumentOutOfRangeException(nameof(bonusCap), "区域调查加成与上限不能为负数。");
            // Only these three modes are accepted, which also rejects any other number that
            // FromData casts to the enum.
            if (roundMode != RegionSurveyRoundMode.Floor && roundMode != RegionSurveyRoundMode.Ceiling && roundMode != RegionSurveyRoundMode.NearestAwayFromZero) throw new ArgumentOutOfRangeException(nameof(roundMode), "必须明确配置奖励取整方式。");
            long rawBonus = (long)shapeBonus + clueBonus + privilegeBonus;
            foreach (var hero in heroBonuses) { if (hero < 0) throw new ArgumentOutOfRangeException(nameof(heroBonuses)); rawBonus += hero; }
            int appliedBonus = (int)Math.Min(rawBonus, bonusCap);
            var finals = new long[itemIds.Length]; var ids = new HashSet<int>();
            for (int i = 0; i < itemIds.Length; i++)
            {
                // Item ids must be positive and distinct, so duplicates have to be merged before
                // the call.
                if (itemIds[i] <= 0 || baseAmounts[i] <= 0 || !ids.Add(itemIds[i])) throw new ArgumentException("奖励必须为正数且同一物品应先合并为一项。");
                decimal scaled = (decimal)baseAmounts[i] * (PercentScale + (decimal)appliedBonus) / PercentScale;
                decimal rounded = roundMode == RegionSurveyRoundMode.Ceiling ? Math.Ceiling(scaled) : roundMode == RegionSurveyRoundMode.Floor ? Math.Floor(scaled) : Math.Round(scaled, 0, MidpointRounding.AwayFromZero);
                // The decimal-to-long conversion throws OverflowException if the scaled amount is
                // outside the long range.
                finals[i] = (long)rounded;
            }
            return new RegionSurveyRewardSnapshot(itemIds, baseAmounts, finals, heroBonuses, shapeBonus, clueBonus, privilegeBonus, appliedBonus, bonusCap, roundMode);
        }

        public DData ToData() => new DData("items", ItemIds, "base", BaseAmounts, "final", FinalAmounts, "heroes", HeroBonuses, "shape", ShapeBonus, "clue", ClueBonus, "vip", PrivilegeBonus, "applied", AppliedBonus, "cap", BonusCap, "round", (int)RoundMode);

        /// <summary>
        /// Stores both inputs and results, then recomputes from the inputs. It accepts the data
        /// only if the stored applied bonus and every stored final amount match the recomputation
        /// exactly; any difference makes loading throw.
        /// </summary>
        public static RegionSurveyRewardSnapshot FromData(DData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            foreach (var field in new[]{"items","base","final","heroes","shape","clue","vip","applied","cap","round"}) if (!data.ContainsKey(field)) throw new InvalidOperationException("区域调查奖励快照缺少字段：" + field);
            var snapshot = Calculate(data.QueryIntArray("items", false), data.QueryLongArray("base", false), data.QueryIntArray("heroes", false), data.QueryInt("shape"), data.QueryInt("clue"), data.QueryInt("vip"), data.QueryInt("cap"), (RegionSurveyRoundMode)data.QueryInt("round"));
            var persistedFinals = data.QueryLongArray("final", false);
            if (persistedFinals == null || persistedFinals.Length != snapshot.m_FinalAmounts.Length || snapshot.AppliedBonus != data.QueryInt("applied")) throw new InvalidOperationException("区域调查奖励快照不完整，禁止结算。");
            for (int i = 0; i < persistedFinals.Length; i++) if (persistedFinals[i] != snapshot.m_FinalAmounts[i]) throw new InvalidOperationException("区域调查奖励快照校验失败，禁止结算。");
            return snapshot;
        }
    }

    public sealed class RegionSurveyTaskData
    {
        public const int HeroCount = 4;
        public const int DurationSeconds = 3600;
        private readonly long[] m_HeroIids;

        public int RegionId { get; }
        public long InstanceId { get; }
        public int TaskConfigId { get; }
        public int ClueConfigId { get; }
        public int Star { get; }
        public int GenerationDay { get; }
        public RegionSurveyTaskState StoredState { get; }
        public long StartTime { get; }
        public long FinishTime { get; }
        public long[] HeroIids => (long[])m_HeroIids.Clone();
        public int ShapeId { get; }
        public RegionSurveyRewardSnapshot Reward { get; }
        /// <summary>只有运行中的任务会占用槽位及英雄；跨日保留的“明日候选”必须可清空。</summary>
        public bool HoldsAssignments => StoredState == RegionSurveyTaskState.Running;

        private RegionSurveyTaskData(int regionId, long instanceId, int taskConfigId, int clueConfigId, int star, int generationDay, RegionSurveyTaskState state, long startTime, long finishTime, long[] heroIids, int shapeId, RegionSurveyRewardSnapshot reward)
        {
            RegionId = regionId; InstanceId = instanceId; TaskConfigId = taskConfigId; ClueConfigId = clueConfigId; Star = star;
            GenerationDay = generationDay; StoredState = state; StartTime = startTime; FinishTime = finishTime; m_HeroIids = (long[])heroIids.Clone(); ShapeId = shapeId; Reward = reward;
        }

        /// <summary>
        /// Builds the initial Ready task with no heroes, shape 0, zero times and no reward. Star
        /// must be 1 to 5, and every id and the day must be positive.
        /// </summary>
        public static RegionSurveyTaskData CreateReady(int regionId, long instanceId, int taskConfigId, int clueConfigId, int star, int generationDay)
        {
            if (regionId <= 0 || instanceId <= 0 || taskConfigId <= 0 || clueConfigId <= 0 || generationDay <= 0) throw new ArgumentException("区域、任务、线索、实例和业务日期必须有效。");
            if (star < 1 || star > 5) throw new ArgumentOutOfRangeException(nameof(star));
            return new RegionSurveyTaskData(regionId, instanceId, taskConfigId, clueConfigId, star, generationDay, RegionSurveyTaskState.Ready, 0, 0, Array.Empty<long>(), 0, null);
        }

        /// <summary>
        /// Requires four distinct positive hero ids and a non-negative shape, where 0 stands for no
        /// shape, as the bonus check in Start shows.
        /// </summary>
        public static void ValidateFormation(long[] heroIids, int shapeId)
        {
            if (heroIids == null || heroIids.Length != HeroCount) throw new ArgumentException("必须选择四名英雄。", nameof(heroIids));
            var unique = new HashSet<long>();
            foreach (var hero in heroIids) if (hero <= 0 || !unique.Add(hero)) throw new ArgumentException("英雄实例必须有效且不能重复。", nameof(heroIids));
            if (shapeId < 0) throw new ArgumentOutOfRangeException(nameof(shapeId));
        }

        /// <summary>
        /// Only a Ready task with a matching instance id can start. The finish time is now plus
        /// 3600, so 1000 gives 4600, and checked makes an overflow throw. With shape 0, the
        /// snapshot's shape bonus must be 0.
        /// </summary>
        public RegionSurveyTaskData Start(long expectedInstanceId, long now, long[] heroIids, int shapeId, RegionSurveyRewardSnapshot reward)
        {
            RequireInstance(expectedInstanceId);
            if (StoredState != RegionSurveyTaskState.Ready) throw new InvalidOperationException("仅未开始的任务允许派遣。");
            ValidateFormation(heroIids, shapeId);
            if (now <= 0 || reward == null) throw new ArgumentException("开始时间与奖励快照不能为空。");
            if (shapeId == 0 && reward.ShapeBonus != 0) throw new ArgumentException("未选择形态时，形态加成必须为零。");
            long finish = checked(now + DurationSeconds);
            return new RegionSurveyTaskData(RegionId, InstanceId, TaskConfigId, ClueConfigId, Star, GenerationDay, RegionSurveyTaskState.Running, now, finish, heroIids, shapeId, reward);
        }

        /// <summary>
        /// A Running task reports Claimable once now reaches FinishTime, for example at 4600 for a
        /// start at 1000. Every other task reports its stored state.
        /// </summary>
        public RegionSurveyTaskState GetState(long now) => HoldsAssignments && now >= FinishTime ? RegionSurveyTaskState.Claimable : StoredState;

        /// <summary>
        /// Keeps the times, heroes and reward. The new state, ClaimedToday, no longer holds
        /// assignments, so the heroes and the slot are released.
        /// </summary>
        public RegionSurveyTaskData MarkClaimed(long expectedInstanceId, long now)
        {
            RequireInstance(expectedInstanceId);
            if (GetState(now) != RegionSurveyTaskState.Claimable) throw new InvalidOperationException("任务尚未完成或奖励已经领取。");
            return new RegionSurveyTaskData(RegionId, InstanceId, TaskConfigId, ClueConfigId, Star, GenerationDay, RegionSurveyTaskState.ClaimedToday, StartTime, FinishTime, m_HeroIids, ShapeId, Reward);
        }

        /// <summary>
        /// True for a task generated on an earlier day that is not running, such as a Ready or
        /// ClaimedToday task from day 5 checked on day 6. A Running task is kept until it is
        /// claimed.
        /// </summary>
        public bool NeedsDailyReplacement(int today)
        {
            if (today <= 0) throw new ArgumentOutOfRangeException(nameof(today));
            return GenerationDay < today && !HoldsAssignments;
        }

        /// <summary>
        /// Guards every transition against a caller holding an older task instance.
        /// </summary>
        private void RequireInstance(long expectedInstanceId)
        {
            if (expectedInstanceId != InstanceId) throw new InvalidOperationException("区域调查任务实例已过期。");
        }

        /// <summary>
        /// A Ready task has a null Reward, so its reward field is written as null. "v" marks the
        /// layout version, which FromData requires to be 1.
        /// </summary>
        public DData ToData() => new DData("v", 1, "region", RegionId, "instance", InstanceId, "task", TaskConfigId, "clue", ClueConfigId, "star", Star, "day", GenerationDay, "state", (int)StoredState, "start", StartTime, "finish", FinishTime, "heroes", HeroIids, "shape", ShapeId, "reward", Reward?.ToData());

        /// <summary>
        /// Replays the task's steps through CreateReady, Start and MarkClaimed, so stored data pass
        /// the same checks as live calls. A Ready record must carry no dispatch data. A Running or
        /// ClaimedToday record is restarted from its stored start and must reproduce the stored
        /// finish. A claimed record is then marked at its own FinishTime, where GetState already
        /// reports Claimable.
        /// </summary>
        public static RegionSurveyTaskData FromData(DData data)
        {
            if (data == null || data.QueryInt("v", 0) != 1) throw new InvalidOperationException("区域调查任务存档版本无效。");
            var ready = CreateReady(data.QueryInt("region"), data.QueryLong("instance"), data.QueryInt("task"), data.QueryInt("clue"), data.QueryInt("star"), data.QueryInt("day"));
            var state = (RegionSurveyTaskState)data.QueryInt("state");
            if (state == RegionSurveyTaskState.Ready)
            {
                if (data.QueryLong("start") != 0 || data.QueryLong("finish") != 0 || data.QueryInt("shape") != 0 || data.QueryData("reward") != null || (data.QueryLongArray("heroes", false)?.Length ?? 0) != 0)
                    throw new InvalidOperationException("未开始任务不应包含派遣快照。");
                return ready;
            }
            if (state != RegionSurveyTaskState.Running && state != RegionSurveyTaskState.ClaimedToday) throw new InvalidOperationException("区域调查存档状态无效。");
            var running = ready.Start(ready.InstanceId, data.QueryLong("start"), data.QueryLongArray("heroes", false), data.QueryInt("shape"), RegionSurveyRewardSnapshot.FromData(data.QueryData("reward")));
            if (running.FinishTime != data.QueryLong("finish")) throw new InvalidOperationException("区域调查任务时长快照无效。");
            return state == RegionSurveyTaskState.ClaimedToday ? running.MarkClaimed(running.InstanceId, running.FinishTime) : running;
        }
    }
}
