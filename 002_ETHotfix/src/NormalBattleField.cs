/*
 * Runs a standard chapter-and-level battle from level configs. On entry it loads the level,
 * applies its buff, groups the level's detail configs by wave into LevelDict, picks the BattleKind
 * from team details' castles and queues preloads. LoadLevel then turns those groups into a timed
 * spawn list, waits for the battle to preload, and places enemies on rows frame by frame while
 * updating Progress and CurWave; loop-type kinds replay the list after a pause. Chapter and level
 * are written to FillLogDb on entry and read back by FillData, and OnDisposed clears the
 * per-battle state.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class NormalBattleField : BaseBattleField
    {
        /// <summary>
        /// Maps a wave number to that wave's detail configs, in the order they appear in
        /// LevelConfig.Detail; rebuilt on each entry and indexed by BattleLoadInfo.Wave and
        /// DetailIndex while spawning.
        /// </summary>
        protected Dictionary<int, List<LevelDetailConfig>> LevelDict;

        /// <summary>
        /// Added to every spawned enemy's configured level and passed to the overloaded LoadLevel;
        /// reset to 0 on dispose.
        /// </summary>
        protected int ExtMonsterLv;

        public override bool IsMoveEnter => true;

        /// <summary>
        /// Level of the first non-team detail, in wave order, whose unit is an Orchin monster;
        /// stays 0 when there is none and is reset at the start of each load.
        /// </summary>
        public int EnemyLv { get; protected set; }

        public override BattleType BattleType => BattleType.Normal;

        public override ETModel.TeamType TeamType => ETModel.TeamType.Cloud;

        public override bool BeforeBattleResult {
            get {
                if (BattleType != BattleType.Normal)
                {
                    return false;
                }
                var player = BattleInfo?.Player;
                if (player == null)
                {
                    return false;
                }
                // True only when a player is present, SagaRoleRule is unlocked, the chapter is
                // above 2, and the level is either not the chapter's last or not the player's
                // first battle of this type.
                return player.IsUnlock(ETModel.UnLockNameType.SagaRoleRule) && BattleInfo.Chapter > 2 && (!IsLastLv || !player.Role.GetIsFirstBattle(BattleType));
            }
        }

        /// <summary>
        /// Both level flags are answered by LevelHelper from the current chapter and level.
        /// </summary>
        public override bool IsBossLv => ETModel.SingleComponent<LevelHelper>.Instance.IsBossLv(BattleInfo.Chapter, BattleInfo.Level);

        public override bool IsLastLv => ETModel.SingleComponent<LevelHelper>.Instance.IsLastLv(BattleInfo.Chapter, BattleInfo.Level);

        protected override void OnAwake()
        {
            base.OnAwake();
            LevelDict = new Dictionary<int, List<LevelDetailConfig>>();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            LevelConfig = null;
            LevelDict = null;
            ExtMonsterLv = 0;
            EnemyLv = 0;
        }

        public override void OverBattle()
        {
            StopLoad();
            base.OverBattle();
        }

        protected override void OnEnterBattle()
        {
            // The keys cpt and lv are the ones FillData reads back.
            FillLogDb.SetInt("cpt", BattleInfo.Chapter);
            FillLogDb.SetInt("lv", BattleInfo.Level);
            LevelConfig = ETModel.SingleComponent<LevelHelper>.Instance.GetLevel(BattleInfo.Chapter, BattleInfo.Level);
            // Progress and CurWave start from the first wave; LoadLevel recomputes both as enemies
            // spawn.
            Progress = Fix64.zero;
            CurWave = 1;
            var levelBuff = LevelBuffConfigCategory.Instance.Get(LevelConfig.Id);
            RefreshBattleBuff(levelBuff);
            // Cleared so details from an earlier entry do not pile up with this level's.
            LevelDict.Clear();
            for (var i = 0; i < LevelConfig.Detail.Length; i++)
            {
                // Missing details are skipped, so they never reach LevelDict or the spawn list.
                var detail = ETModel.SingleComponent<LevelHelper>.Instance.GetDetail(BattleInfo.Chapter, LevelConfig.Detail[i]);
                if (detail == null)
                {
                    continue;
                }
                if (detail.IsTeam)
                {
                    var listConfig = TeamConfigCategory.Instance.Get(detail.UnitID);
                    var castleConfig = UnitConfigCategory.Instance.Get(listConfig.Castle);
                    // With several team details the last one decides BattleKind; only Wall and
                    // AbyssTotems castles are queued for preload.
                    BattleKind = GetBattleKind(castleConfig);
                    if (BattleKind == BattleKind.Wall || BattleKind == BattleKind.AbyssTotems)
                    {
                        AddPreloadUnit(listConfig.Castle);
                    }
                }
                var wave = detail.Wave;
                if (!LevelDict.ContainsKey(wave))
                {
                    LevelDict[wave] = new List<LevelDetailConfig>();
                }
                LevelDict[wave].Add(detail);
                var unitIdConfig = UnitConfigCategory.Instance.Get(detail.UnitID);
                // Units that pass IsPreLoadUnit are preloaded here and later skipped by the spawn
                // loop.
                if (unitIdConfig != null && IsPreLoadUnit(detail.UnitID))
                {
                    AddPreloadUnit(detail.UnitID);
                }
            }
            BattleTime = 180;
            base.OnEnterBattle();
        }

        protected override void OnLoad()
        {
            // Started without awaiting; exceptions inside LoadLevel are caught and logged there.
            LoadLevel().Coroutine();
        }

        public override void FillData(ETModel.DData data)
        {
            // Restores the values written under cpt and lv in OnEnterBattle, defaulting to 0.
            BattleInfo.Chapter = data.QueryInt("cpt", 0);
            BattleInfo.Level = data.QueryInt("lv", 0);
        }

        private async ETModel.ETVoid LoadLevel()
        {
            try
            {
                // Per-detail random offsets, filled by the overloaded LoadLevel and added to spawn
                // delays by index. ReleaseRandomTime disposes each array and nulls the dictionary,
                // so a second call, from cancellation or the normal end, does nothing.
                var randomTime = new Dictionary<LevelDetailConfig, ETModel.IntArray>();
                void ReleaseRandomTime()
                {
                    if (randomTime != null)
                    {
                        foreach (var array in randomTime.Values)
                        {
                            array.Dispose();
                        }
                        randomTime = null;
                    }
                }

                int interval = FixHelper.MicroSec(LevelConfig.Interval);
                Fix64 totalTime = Fix64.zero;
                // The overload fills randomTime and totalTime, and its result becomes the enemy
                // max HP.
                SetEnemyMaxHp(LoadLevel(ExtMonsterLv, LevelDict, randomTime, out totalTime));
                // Adds the gaps between waves: with 3 waves and an interval of 2000, totalTime
                // grows by 2 × 2000 / 1000 = 4.
                totalTime += (LevelConfig.Wave - 1) * interval / 1000;
                // Registering on the load token releases the arrays if loading is cancelled before
                // the normal end.
                LoadToken.Token.Register(ReleaseRandomTime);
                bool isMove = IsMoveEnter && !BattleInfo.Other.QueryBoolean("NoMove", false);
                // If preloading fails nothing is spawned and RefreshLoadState is not reached.
                if (!await BattleInfo.PreloadBattle(isMove)) return;

                // Default pause between loop passes; a team detail with a Delay replaces it with
                // its first entry, the last such detail winning.
                long loopDelay = 5000L;
                EnemyLv = 0;
                var loadList = new List<BattleLoadInfo>();
                var waveWeekLength = new Dictionary<int, long>();
                // intervalTime is the end of the last built wave and waveGap is 0 until the first
                // built wave, then interval, so each later wave starts one interval after the
                // previous wave's last spawn; wave numbers absent from LevelDict are skipped
                // without moving either.
                int wave = 1;
                int intervalTime = 0;
                int waveGap = 0;
                while (wave <= LevelConfig.Wave)
                {
                    if (LevelDict.ContainsKey(wave))
                    {
                        var listConfig = LevelDict[wave];
                        int waveEndTime = 0;
                        waveWeekLength[wave] = 0;
                        for (int detailIndex = 0; detailIndex < listConfig.Count; detailIndex++)
                        {
                            var detailConfig = listConfig[detailIndex];
                            if (detailConfig.IsTeam)
                            {
                                if (detailConfig.Delay.Length != 0)
                                {
                                    loopDelay = FixHelper.MicroSec(detailConfig.Delay[0]);
                                }
                            }
                            else
                            {
                                if (EnemyLv == 0)
                                {
                                    var unitConfig = UnitConfigCategory.Instance.Get(detailConfig.UnitID);
                                    if (unitConfig != null && unitConfig.MonsterType == MonsterType.Orchin)
                                    {
                                        EnemyLv = detailConfig.Level;
                                    }
                                }

                                for (int index = 0; index < detailConfig.Num; index++)
                                {
                                    int delay;
                                    if (detailConfig.Delay.Length == 0)
                                    {
                                        delay = 0;
                                    }
                                    else
                                    {
                                        // Delays cycle through the Delay array: with two entries
                                        // and Num 3, the spawns use entries 0, 1, 0.
                                        delay = FixHelper.MicroSec(detailConfig.Delay[index % detailConfig.Delay.Length]);
                                    }
                                    if (randomTime != null)
                                    {
                                        // A random offset is added only when randomTime holds a
                                        // value for this spawn index.
                                        delay += randomTime.ContainsKey(detailConfig) && randomTime[detailConfig].Count > index ? randomTime[detailConfig][index] : 0;
                                    }
                                    // Example: intervalTime 3000, waveGap 2000 and delay 500 give
                                    // a Time of 5500.
                                    BattleLoadInfo item = new BattleLoadInfo
                                    {
                                        Wave = wave,
                                        DetailIndex = detailIndex,
                                        Index = index,
                                        Time = intervalTime + waveGap + delay
                                    };
                                    loadList.Add(item);
                                    if (waveEndTime < item.Time)
                                    {
                                        waveEndTime = item.Time;
                                    }
                                }
                            }
                        }
                        // The stored length includes the gap: a wave after intervalTime 3000 whose
                        // last spawn is at 6000 stores 3000, which Progress later divides by.
                        waveWeekLength[wave] = waveEndTime - intervalTime;
                        intervalTime = waveEndTime;
                        waveGap = interval;
                    }
                    wave++;
                }
                // The list is ordered by BattleLoadSort, and every pass below replays it in that
                // order.
                ETModel.SortHelper.SortQ(loadList, BattleLoadSort);
                BattleInfo.AddLog($"Lv.{BattleInfo.Level} 敌人数量：{loadList.Count}，波数{LevelConfig.Wave}, 刷怪总时长: {totalTime} 循环时长：{loopDelay * 1f / 1000f}", 0, !GlobalConstant.PrintBattleLog, false);
                while (true)
                {
                    // Seeded with the level id, so row choices repeat the same way on each pass.
                    ETModel.RandomX random = new ETModel.RandomX(LevelConfig.Id);
                    long lastTime = 0L;
                    long lastWeekTime = 0L;
                    Fix64 weekProgressBase = Fix64.zero;
                    CurWave = 1;
                    int loadIndex = 0;
                    while (loadIndex < loadList.Count && !IsOver)
                    {
                        BattleLoadInfo loadInfo = loadList[loadIndex];
                        LevelDetailConfig detailConfig = LevelDict[loadInfo.Wave][loadInfo.DetailIndex];
                        // Preloaded units are not spawned by this loop.
                        if (IsPreLoadUnit(detailConfig.UnitID))
                        {
                            ++loadIndex;
                            continue;
                        }
                        int row = GetRow(random, loadInfo.Index, detailConfig);
                        long waitTime = loadInfo.Time - lastTime;
                        long thisTime = 0L;
                        // Each frame advances the schedule by at most the MicroSec value of 0.2,
                        // trimmed so thisTime lands exactly on waitTime; the wait is counted in
                        // frames, not wall time.
                        while (waitTime > thisTime)
                        {
                            // A false wait ends loading at once; the token registration releases
                            // the random arrays.
                            if (!await FrameTimer.WaitAsync(0L, LoadToken.Token)) return;
                            if (IsOver) break;

                            long step = FixHelper.MicroSec(0.2f);
                            if (thisTime + step > waitTime)
                            {
                                step = waitTime - thisTime;
                            }
                            thisTime += step;
                            lastTime += step;
                            lastWeekTime += step;
                            // Example: 3 waves, current wave length 3000, 1500 elapsed in it, base
                            // 0, gives 0 + 1500 / 3000 / 2 = 0.25; values above 1 are clamped.
                            Progress = weekProgressBase + lastWeekTime * 1f / waveWeekLength[CurWave] / (LevelConfig.Wave - 1);
                            if (Progress > Fix64.one)
                            {
                                Progress = Fix64.one;
                            }
                        }
                        if (IsOver) break;

                        int lv = detailConfig.Level + ExtMonsterLv;
                        // On entering a new wave the base jumps to (wave − 1) / (Wave − 1), e.g.
                        // 0.5 for wave 2 of 3, and the in-wave time restarts.
                        if (CurWave != detailConfig.Wave)
                        {
                            weekProgressBase = (detailConfig.Wave - 1) * Fix64.one / (LevelConfig.Wave - 1);
                            Progress = Fix64.Min(Fix64.one, weekProgressBase);
                            lastWeekTime = 0L;
                        }
                        CurWave = detailConfig.Wave;
                        BattleUnitData info = BattleUnit.CreateEnemyUnitData(detailConfig.UnitID, lv, 0);
                        // When no unit data is created the spawn is skipped but loadIndex still
                        // advances.
                        if (info != null)
                        {
                            info.SetSpecialValue(detailConfig.Other, true);
                            SubUnit unit = BattleUnit.LoadEnemy(row, info);
                            if (unit.IsBoss)
                            {
                                // Boss holds the most recently spawned boss unit.
                                Boss = unit;
                            }
                            MsgManager.Publish("MonsterAppear", detailConfig.UnitID, lv);
                        }
                        ++loadIndex;
                    }

                    CurWave++;
                    // Loop kinds wait loopDelay, then start a new pass with a fresh random seed
                    // and progress base and replay the whole list; other kinds spawn once.
                    if (IsLoopType(BattleKind))
                    {
                        if (loopDelay > 0)
                        {
                            if (!await FrameTimer.WaitAsync(loopDelay, LoadToken.Token)) return;
                        }
                        random = null;
                        weekProgressBase = Fix64.zero;
                        continue;
                    }
                    break;
                }

                // Reached when a non-looping pass ends.
                ReleaseRandomTime();
                RefreshLoadState();
            }
            catch (Exception e) { ETModel.Log.Error(e); }
        }

        public override int GetFirstEnemy()
        {
            // Uses the level's first detail: a team detail reports its castle unit, otherwise its
            // own unit; with no config or details the base answer is used.
            if (LevelConfig != null && LevelConfig.Detail.Length != 0)
            {
                var detail = ETModel.SingleComponent<LevelHelper>.Instance.GetDetail(BattleInfo.Chapter, LevelConfig.Detail[0]);
                if (detail != null)
                {
                    if (detail.IsTeam)
                    {
                        var listConfig = TeamConfigCategory.Instance.Get(detail.UnitID);
                        return listConfig.Castle;
                    }
                    return detail.UnitID;
                }
            }
            return base.GetFirstEnemy();
        }

        protected override bool IsPreLoadUnit(int unitId)
        {
            return base.IsPreLoadUnit(unitId);
        }
    }
}
