/*
 * Runs a rift battle: a timed wave battle in which every spawned enemy uses the rift level held in
 * BattleLevel. OnConfig or FillData supplies that level, OnEnterBattle writes it to the battle
 * log, and OnLoad starts the async LoadLevel. That method first calls the LoadLevel override,
 * which rolls random spawn offsets for each config row into a shared randomTime table, totals
 * enemy HP and spawns preload units. It then turns each non-team unit into a timed BattleLoadInfo.
 * Finally it plays the sorted schedule frame by frame, spawning units and updating Progress, and
 * replays it after loopTime when the battle kind loops.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class RiftBattleField : NormalBattleField
    {
        /// <summary>
        /// Enemy level given to every unit spawned here; set from a boxed int in OnConfig or from
        /// the "riftlv" key in FillData.
        /// </summary>
        public int BattleLevel;

        public override BattleType BattleType
        {
            get { return BattleType.Rift; }
        }

        public override TeamType TeamType
        {
            get { return TeamType.Normal; }
        }
        
        public override bool PreJumpBeforeFight { get { return true; } }

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            // Written before base.OnEnterBattle, so the log holds the same "riftlv" and "lv" keys
            // that FillData reads back.
            FillLogDb.SetInt("riftlv", this.BattleLevel);
            FillLogDb.SetInt("lv", this.BattleInfo.Level);
            base.OnEnterBattle();

            // Assigned after the base call, so this 180 replaces any value the base sets.
            this.BattleTime = 180;
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            // The chapter is fixed for rift battles; only the level comes from the data.
            this.BattleInfo.Chapter = 270000;
            this.BattleInfo.Level = data.QueryInt("lv");
            this.BattleLevel = data.QueryInt("riftlv");
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // A null args keeps the current BattleLevel; a payload that is not a boxed int
                // makes the unboxing cast throw.
                this.BattleLevel = (int)args;
            }
        }

        protected override void OnLoad()
        {
            // The coroutine is not awaited, so OnLoad returns before any enemy is scheduled.
            this.LoadLevel().Coroutine();
        }

        private async ETVoid LoadLevel()
        {
            try
            {
                // For each config row, holds the random extra delay of each of its units. The
                // LoadLevel override fills it, the schedule build reads it, and ReleaseRandomTime
                // disposes its IntArrays.
                Dictionary<LevelDetailConfig, IntArray> randomTime = null;

                // Disposes every IntArray and then nulls the table. Because of the null check, a
                // second call does nothing, which matters because both the cancel callback and the
                // normal end can call it.
                void ReleaseRandomTime()
                {
                    if (randomTime != null)
                    {
                        foreach (IntArray array in randomTime.Values)
                        {
                            array.Dispose();
                        }
                        randomTime = null;
                    }
                }

                //每个区域延迟*200后出怪
                int intervalMicroSec = this.LevelConfig.Interval.MicroSec();
                
                Fix64 totalTime = Fix64.zero;
                randomTime = new Dictionary<LevelDetailConfig, IntArray>();
                this.SetEnemyMaxHp(LoadLevel(ExtMonsterLv, this.LevelDict, randomTime, out totalTime));
                // Adds the gaps between waves. With 4 waves only 3 intervals fall between them, so
                // an interval of 3000 adds 3 * 3000 / 1000 = 9. The total is used only in the log
                // line.
                totalTime += (this.LevelConfig.Wave - 1) * intervalMicroSec / 1000; //循环最后一波不用算
                // If the load is cancelled, the token releases the random delays that would
                // otherwise be freed after the spawn loop.
                this.LoadToken.Token.Register(ReleaseRandomTime);
                
                bool noMove = this.BattleInfo.Other.QueryBoolean("NoMove");
                // The preload is allowed to move units unless the "NoMove" flag is set; a failed
                // preload ends the load without spawning anything.
                bool isSuc = await this.BattleInfo.PreloadBattle(!noMove);
                if (!isSuc)
                {
                    return;
                }

                // Pause between repeats of the schedule; the first Delay of any team row replaces
                // this default.
                long loopTime = 5000;
                this.EnemyLv = this.BattleLevel;
                List<BattleLoadInfo> loadInfos = new List<BattleLoadInfo>();
                Dictionary<int, long> waveTimes = new Dictionary<int, long>();
                // lastWaveTime is the latest spawn time so far. waveInterval is 0 for the first
                // wave found and the level interval afterwards, so each wave starts one interval
                // after the previous wave's last spawn.
                int lastWaveTime = 0;
                int waveInterval = 0;
                for (int wave = 1; wave <= this.LevelConfig.Wave; wave++)
                {
                    // Wave numbers with no rows are skipped and get no entry in waveTimes.
                    if (this.LevelDict.ContainsKey(wave))
                    {
                        List<LevelDetailConfig> list = this.LevelDict[wave];
                        int maxTime = 0;
                        waveTimes[wave] = 0;
                        for (int detailIndex = 0; detailIndex < list.Count; detailIndex++)
                        {
                            LevelDetailConfig detail = list[detailIndex];
                            if (detail.IsTeam)
                            {
                                // Team rows spawn nothing here; they only set the loop pause.
                                if (detail.Delay.Length > 0)
                                {
                                    loopTime = detail.Delay[0].MicroSec();
                                }
                            }
                            else
                            {
                                for (int index = 0; index < detail.Num; index++)
                                {
                                    // Delays cycle when a row has more units than Delay entries.
                                    // With Num 3 and delays [0, 1], the units use entries 0, 1, 0.
                                    // A row with no entries gets no base delay.
                                    int time = detail.Delay.Length == 0 ? 0 : detail.Delay[index % detail.Delay.Length].MicroSec();
                                    if (randomTime != null)
                                    {
                                        // Adds this unit's rolled offset when one was stored for
                                        // its row.
                                        time += randomTime.ContainsKey(detail) && randomTime[detail].Count > index ? randomTime[detail][index] : 0;
                                    }

                                    // Example: the previous wave ended at 1200, the interval is
                                    // 3000 and the unit delay is 600, so Time is 1200 + 3000 + 600
                                    // = 4800.
                                    BattleLoadInfo info = new BattleLoadInfo()
                                    {
                                        Wave = wave,
                                        DetailIndex = detailIndex,
                                        Index = index,
                                        Time = lastWaveTime + waveInterval + time
                                    };
                                    loadInfos.Add(info);
                                    if (maxTime < info.Time)
                                    {
                                        maxTime = info.Time;
                                    }
                                }
                            }
                        }

                        // waveTimes holds the span from the previous wave's last spawn to this
                        // wave's last spawn and is the divisor for in-wave progress. If wave 1
                        // ends at 1200 and wave 2 at 4800, the spans are 1200 and 3600.
                        waveTimes[wave] = maxTime - lastWaveTime;
                        lastWaveTime = maxTime;
                        waveInterval = intervalMicroSec;
                    }
                }

                // The loop below waits only for the difference between an entry's Time and the
                // time already passed; an entry whose Time is already past spawns without waiting.
                SortHelper.SortQ(loadInfos, this.BattleLoadSort, false);
                this.BattleInfo.AddLog($"Lv.{this.BattleInfo.Level} 敌人数量：{loadInfos.Count}，波数{this.LevelConfig.Wave}, 刷怪总时长: {totalTime} 循环时长：{loopTime * 1f / 1000f}", 0, !GlobalConstant.PrintBattleLog, false);

                // Each pass replays the same schedule. passTime restarts at 0 and the row random
                // is reseeded with the level id, so every pass picks the same rows.
                while (true)
                {
                    RandomX random = new RandomX(this.LevelConfig.Id);
                    long passTime = 0;
                    long waveTime = 0;
                    Fix64 waveProgress = Fix64.zero;
                    this.CurWave = 1;
                    for (int i = 0; i < loadInfos.Count; i++)
                    {
                        // Stops spawning once the battle is over; the outer loop then either exits
                        // or waits for the next pass.
                        if (this.IsOver)
                        {
                            break;
                        }

                        BattleLoadInfo info = loadInfos[i];
                        LevelDetailConfig detail = this.LevelDict[info.Wave][info.DetailIndex];
                        // Preload units were already spawned by the LoadLevel override, so they
                        // are not spawned again.
                        if (this.IsPreLoadUnit(detail.UnitID))
                        {
                            continue;
                        }

                        int row = this.GetRow(random, info.Index, detail);
                        long waitTime = info.Time - passTime;
                        long waited = 0;
                        // Each frame advances simulated time by one FixHelper.MicroSec(0.2f) step,
                        // cut down to whatever wait is left. Spawn timing therefore follows
                        // frames, not wall-clock time.
                        while (waitTime > waited)
                        {
                            // A false result means the load token was cancelled. The method
                            // returns here and leaves releasing randomTime to the token callback.
                            bool ret = await this.FrameTimer.WaitAsync(0, this.LoadToken.Token);
                            if (!ret)
                            {
                                return;
                            }

                            if (this.IsOver)
                            {
                                break;
                            }

                            long step = FixHelper.MicroSec(0.2f);
                            if (waited + step > waitTime)
                            {
                                step = waitTime - waited;
                            }

                            waited += step;
                            passTime += step;
                            waveTime += step;
                            // Progress is the share of waves already finished plus the elapsed
                            // fraction of the current wave's span, spread over Wave - 1 waves, and
                            // is capped at 1.
                            this.Progress = waveProgress + waveTime * 1f / waveTimes[this.CurWave] / (this.LevelConfig.Wave - 1);
                            if (this.Progress > Fix64.one)
                            {
                                this.Progress = Fix64.one;
                            }
                        }

                        int enemyLv = this.BattleLevel;
                        // Entering a new wave sets progress to that wave's start and resets the
                        // in-wave timer. For wave 3 of 5, progress is (3 - 1) / (5 - 1) = 0.5.
                        if (this.CurWave != detail.Wave)
                        {
                            waveProgress = (detail.Wave - 1) * Fix64.one / (this.LevelConfig.Wave - 1);
                            this.Progress = Fix64.Min(Fix64.one, waveProgress);
                            waveTime = 0;
                        }

                        this.CurWave = detail.Wave;
                        // A null unit data skips this entry without spawning or publishing
                        // anything.
                        BattleUnitData unitData = this.BattleUnit.CreateEnemyUnitData(detail.UnitID, enemyLv);
                        if (unitData != null)
                        {
                            unitData.SetSpecialValue(detail.Other, true);
                            SubUnit unit = this.BattleUnit.LoadEnemy(row, unitData, LevelBirthDirect.None, default);
                            if (unit.IsBoss)
                            {
                                // The most recently spawned boss becomes Boss.
                                this.Boss = unit;
                            }
                            this.MsgManager.Publish("MonsterAppear", detail.UnitID, enemyLv);
                        }
                    }

                    this.CurWave++;
                    // Non-looping kinds run the schedule only once.
                    if (!this.IsLoopType(this.BattleKind))
                    {
                        break;
                    }

                    // A loopTime of 0 or less starts the next pass immediately.
                    if (loopTime > 0)
                    {
                        bool ret = await this.FrameTimer.WaitAsync(loopTime, this.LoadToken.Token);
                        if (!ret)
                        {
                            return;
                        }
                    }
                }

                // Reached only when a non-looping kind finishes its single pass.
                ReleaseRandomTime();
                this.RefreshLoadState();
            }
            catch (NPBehave.Exception e)
            {
                // Only NPBehave.Exception is caught and logged here; this catch does not handle
                // other exception types.
                Log.Error(e);
            }
        }
        
        /// <summary>
        /// Walks every unit of every row once. It totals enemy HP, rolls spawn offsets into
        /// randomTime and spawns preload units. For each wave it takes the latest spawn time among
        /// that wave's units and adds it to totalTime.
        /// </summary>
        protected override long LoadLevel(int extMonsterLv, Dictionary<int, List<LevelDetailConfig>> levelDict, 
            Dictionary<LevelDetailConfig, IntArray> randomTime, out Fix64 totalTime)
        {
            totalTime = Fix64.zero;
            long enemyMaxHp = 0;
            
            const int maxWave = 41; //最大波数

            // Seeded from the chapter and level key, so the same level always produces the same
            // random sequence here.
            RandomX random = new RandomX(SingleComponent<LevelHelper>.Instance.GetLevelKey(BattleInfo.Chapter, BattleInfo.Level));
            Dictionary<string, bool> dict = new Dictionary<string, bool>();
            foreach (var list in levelDict.Values)
            {
                Fix64 tTime = Fix64.zero;
                for (int i = 0; i < list.Count; i++)
                {
                    var detail = list[i];
                    for (int j = 0; j < detail.Num; j++)
                    {
                        long unitMaxHp = 0;
                        if (detail.IsTeam)
                        {
                            enemyMaxHp = CreateTeamByConfig(TeamConfigCategory.Instance.Get(detail.UnitID), detail.Level);
                        }
                        else
                        {
                            Fix64 nowTime = Fix64.zero;
                            // Only rows with at most one Delay and BirthType 0 get random offsets:
                            // the first unit gets 0, and each later unit gets 200 times
                            // random.Next(1, maxWave).
                            if (detail.Delay.Length <= 1 && detail.BirthType == 0)
                            {
                                if (!randomTime.ContainsKey(detail))
                                {
                                    randomTime[detail] = IntArray.Create(detail.Num, false, false);
                                }
                                randomTime[detail].Add(j == 0 ? 0 : random.Next(1, maxWave) * 200); 
                                // Reads back the value just added, so index j matches the j-th
                                // unit. It is divided by 1000 so that it can be summed with the
                                // Delay value added next.
                                nowTime = Fix64.New(randomTime[detail][j]) / 1000;
                            }
                            if (detail.Delay.Length > 0)
                            {
                                nowTime += detail.Delay[j % detail.Delay.Length];
                            }
                            // tTime keeps the latest spawn time within this wave.
                            if (tTime < nowTime)
                            {
                                tTime = nowTime;
                            }
                            DamageCount.SaveShowLv(detail.UnitID, detail.ShowLv);
                            //兼容事件司令部的怪物等级设置
                            if (BattleKind == BattleKind.Rift)
                            {
                                int enemyLv = this.BattleLevel;
                                BattleUnitData battleUnit = BattleUnit.CreateEnemyUnitData(detail.UnitID, enemyLv);
                                if (battleUnit != null)
                                {
                                    battleUnit.SetSpecialValue(detail.Other, true);
                                    unitMaxHp = battleUnit.Hp;
                            
                                    string model = battleUnit.Model;
                                    if (!dict.ContainsKey(model))
                                    {
                                        dict[model] = true;
                                    }
                                    if (IsPreLoadUnit(battleUnit.UnitId))
                                    {
                                        // Preload units are placed in the middle row of their
                                        // site.
                                        int center = SingleComponent<MapComponent>.Instance.GetMaxRow(battleUnit.Site) / 2;
                                        SubUnit unit = BattleUnit.LoadEnemy(center, battleUnit, LevelBirthDirect.None, default);
                                        if (unit.IsBoss)
                                        {
                                            Boss = unit;
                                        }
                                        MsgManager.Publish("MonsterAppear", battleUnit.UnitId, enemyLv); //按怪物配置等级显示
                                        // The preloaded unit is also stored under "BossUnit" in
                                        // the battle info.
                                        this.BattleInfo.Other.Set("BossUnit", unit);
                                    }
                                    else
                                    {
                                        // Unit data built only to read its HP is disposed here.
                                        battleUnit.Dispose();
                                    }
                                }
                                // unitMaxHp stays 0 when no unit data was created.
                                enemyMaxHp += unitMaxHp;
                            }
                        }
                    }
                }
                totalTime += tTime;
            }
            return enemyMaxHp;
        }
    }
}
