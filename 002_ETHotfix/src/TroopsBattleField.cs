/*
 * An abstract battlefield that spawns enemies on a timed schedule built from the TroopsConfig list
 * a subclass supplies. OnEnterBattle reads that list to set the loop pause and battle kind, and
 * OnLoad starts the asynchronous loader. The loader turns the configs into a time-sorted list of
 * spawn entries, spacing waves apart, and sums an enemy HP total. After the battle preloads, it
 * waits on FrameTimer between entries and spawns each unit in its chosen row. Loop-type battle
 * kinds replay the schedule after m_LoopTime, and cancellation through LoadToken or IsOver ends
 * spawning.
 */
using System;
using System.Collections.Generic;
using ETModel;
using Random = ETModel.RandomX;

namespace ETHotfix
{
    public abstract class TroopsBattleField : BaseBattleField
    {
        /// <summary>
        /// The pause between repeated passes in loop-type battles. It defaults to 5000 on entry,
        /// and a team entry's first Delay, converted with FixHelper.MicroSec, replaces it.
        /// </summary>
        protected long m_LoopTime;
        protected List<TroopsConfig> m_TroopsConfigs;
        /// <summary>
        /// Subclasses fill m_TroopsConfigs here. OnEnterBattle iterates it without a null check, so
        /// it must be set.
        /// </summary>
        protected virtual void InitTroopsConfigs() { }

        protected override void OnEnterBattle()
        {
            InitTroopsConfigs();
            FillLogDb.SetInt("cpt", BattleInfo.Chapter);
            FillLogDb.SetInt("lv", BattleInfo.Level);

            m_LoopTime = 5000L;
            BattleTime = 180;
            // Each team entry sets BattleKind from its castle and, if it has delays, the loop
            // time. With several team entries, the last one wins.
            foreach (var config in m_TroopsConfigs)
            {
                if (config.IsTeam)
                {
                    var teamConfig = TeamConfigCategory.Instance.Get(config.UnitID);
                    var castle = UnitConfigCategory.Instance.Get(teamConfig.Castle);
                    BattleKind = GetBattleKind(castle);
                    if (config.Delay.Length > 0)
                        m_LoopTime = FixHelper.MicroSec(config.Delay[0]);
                }
            }

            base.OnEnterBattle();
        }

        protected override void OnLoad()
        {
            // Fire-and-forget; errors are caught and logged inside LoadTroops.
            LoadTroops().Coroutine();
        }

        public override void FillData(DData data)
        {
            BattleInfo.Chapter = data.QueryInt("cpt");
            BattleInfo.Level = data.QueryInt("lv");
        }

        protected virtual int GetWaveInterval() => FixHelper.MicroSec(1.3f);

        protected async ETVoid LoadTroops()
        {
            try
            {
                List<LoadData> loadDatas = new List<LoadData>();

                // The schedule and enemy HP total are computed before preloading. A failed preload
                // ends loading without spawning anything.
                SetEnemyMaxHp(LoadTroops(m_TroopsConfigs, loadDatas));
                var res = await BattleInfo.PreloadBattle();
                if (!res) return;

                // Each pass replays the whole schedule with passTime back at 0 and a fresh level
                // random. Only loop-type battle kinds run more than one pass.
                while (true)
                {
                    var levelRandom = GetLevelRandom();
                    var passTime = 0L;
                    for (int i = 0, count = loadDatas.Count; i < count; i++)
                    {
                        if (IsOver)
                        {
                            break;
                        }

                        var loadData = loadDatas[i];
                        var config = m_TroopsConfigs[loadData.Index];
                        var index = GetRow(levelRandom, loadData.Num, config);
                        // The schedule is sorted by time, so waits are incremental. Times 0, 500,
                        // 500 and 1200 give waits of none, 500, none and 700.
                        var delay = loadData.Time - passTime;
                        if (delay > 0)
                        {
                            // If the wait returns false through LoadToken, the method returns at
                            // once and skips RefreshLoadState.
                            if (!await FrameTimer.WaitAsync(delay, LoadToken.Token))
                            {
                                return;
                            }

                            if (IsOver)
                            {
                                break;
                            }

                            passTime += delay;
                        }

                        var level = config.Level;
                        var ud = BattleUnit.CreateEnemyUnitData(config.UnitID, level);
                        if (null != ud)
                        {
                            ud.SetSpecialValue(config.Other);
                            BattleUnit.LoadEnemy(index, ud);
                            MsgManager.Publish("MonsterAppear", config.UnitID, level);
                        }
                    }

                    if (!IsLoopType(BattleKind))
                        break;

                    if (m_LoopTime > 0)
                    {
                        if (!await FrameTimer.WaitAsync(m_LoopTime, LoadToken.Token))
                        {
                            return;
                        }
                    }
                }

                // Reached only after the single pass of a non-loop battle.
                RefreshLoadState();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Builds one LoadData per enemy unit into result and returns the enemy HP total.
        /// </summary>
        protected long LoadTroops(List<TroopsConfig> configs, List<LoadData> result)
        {
            long maxHp = 0;
            var levelRandom = GetLevelRandom();
            for (int i = 0; i < configs.Count; i++)
            {
                var config = configs[i];
                if (config.IsTeam)
                {
                    var teamConfig = TeamConfigCategory.Instance.Get(config.UnitID);
                    // A team entry assigns maxHp from CreateTeamByConfig, replacing anything
                    // earlier entries summed; later entries add to it.
                    maxHp = CreateTeamByConfig(teamConfig, config.Level);
                    continue;
                }

                int delayCount = config.Delay.Length;
                for (int j = 0; j < config.Num; j++)
                {
                    // Delays cycle through the list. With Delay {a, b}, units 0, 1 and 2 get a, b
                    // and a; no delays means time 0.
                    int delay = delayCount == 0 ? 0 : FixHelper.MicroSec(config.Delay[j % delayCount]);
                    // With at most one delay and BirthType 0, every unit after the first gets an
                    // extra Select(1, 80) times 100, which staggers them.
                    if (j > 0 && delayCount <= 1 && config.BirthType == 0)
                        delay += levelRandom.Select(1, 80) * 100;
                    var load = new LoadData()
                    {
                        Wave = config.Wave,
                        Time = delay,
                        Num = j,
                        Index = i
                    };
                    result.Add(load);
                    if (j == 0)
                    {
                        DamageCount.SaveShowLv(config.UnitID, config.ShowLv);
                        // Only Normal battles sum HP. The first unit's data stands for all Num
                        // units, and the temporary unit data is disposed afterwards.
                        if (BattleKind == BattleKind.Normal)
                        {
                            var level = config.Level;
                            var ud = BattleUnit.CreateEnemyUnitData(config.UnitID, level);
                            if (null != ud)
                            {
                                ud.SetSpecialValue(config.Other);
                                if (ud.Race == UnitRace.AbyssTotems)
                                    BattleInfo.Other.SetInt("Totem", ud.UnitId);
                                maxHp += ud.Hp * config.Num;
                                ud.Dispose();
                            }
                        }
                    }
                }
            }

            // Sorting by wave, then time, makes each wave's entries contiguous for the offset
            // pass.
            result.SortQ(GetLoadWaveScore);
            if (result.Count > 0)
            {
                var cWave = result[0].Wave;
                var interWaveOffset = 0;
                var lastMaxRowTime = 0;
                var interval = GetWaveInterval();
                for (int i = 0, count = result.Count; i < count; i++)
                {
                    var data = result[i];
                    if (data.Wave != cWave)
                    {
                        cWave = data.Wave;
                        interWaveOffset += interval;
                        interWaveOffset += lastMaxRowTime;
                        lastMaxRowTime = 0;
                    }

                    if (lastMaxRowTime < data.Time)
                        lastMaxRowTime = data.Time;

                    if (interWaveOffset > 0)
                    {
                        data.Time += interWaveOffset;
                        // LoadData is a struct, so the modified copy must be written back.
                        result[i] = data;
                    }
                }
                // The final order is by time, then config index, then unit number, which is the
                // order the loader spawns in.
                result.SortQ(GetLoadDataScore);
            }

            return maxHp;
        }

        protected ulong GetLoadWaveScore(LoadData data)
        {
            ulong score = 0;
            // Wave sits in the higher bits and time in the lower, so wave decides first.
            score.SetSortValueBits(0, 32, data.Time);
            score.SetSortValueBits(32, (byte)10, data.Wave);
            return score;
        }

        protected ulong GetLoadDataScore(LoadData data)
        {
            ulong score = 0;
            score.SetSortValueBits(0, (byte)10, data.Num);
            score.SetSortValueBits(10, (byte)10, data.Index);
            score.SetSortValueBits(20, 40, data.Time);
            return score;
        }

        /// <summary>
        /// Returns null by default. LoadTroops calls Select on it for multi-unit configs with at
        /// most one delay and BirthType 0, and GetRow calls Next for multi-unit configs without
        /// birth positions, so subclasses with such configs must override it.
        /// </summary>
        protected virtual Random GetLevelRandom() => null;

        /// <summary>
        /// Picks a row in this order: an explicit BirthPos entry for this unit number; row 0 for a
        /// single unit at site 2; the middle row for a single unit elsewhere (max row 5 gives 2);
        /// otherwise random.Next between 0 and the max row.
        /// </summary>
        protected int GetRow(Random random, int index, TroopsConfig config)
        {
            int indexConfig;
            if (config.BirthPos != null && config.BirthPos.Length > index)
            {
                indexConfig = config.BirthPos[index];
            }
            else if (config.Site == 2 && config.Num == 1)
            {
                indexConfig = 0;
            }
            else
            {
                var maxIndex = SingleComponent<MapComponent>.Instance.GetMaxRow(config.Site);
                if (config.Num == 1)
                {
                    indexConfig = maxIndex / 2;
                }
                else
                {
                    indexConfig = random.Next(0, maxIndex);
                }
            }

            return indexConfig;
        }

        /// <summary>
        /// Index points into m_TroopsConfigs and Num is the unit's ordinal within that config. Time
        /// is the spawn time from the start of a pass, including wave offsets.
        /// </summary>
        protected struct LoadData
        {
            public int Wave;
            public int Index;
            public int Num;
            public int Time;
        }
    }
}
