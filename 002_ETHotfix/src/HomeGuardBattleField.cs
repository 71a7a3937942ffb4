/*
 * Runs a wave defence battle with levelled heroes, equipment slots and an assist meter. Entry sets
 * a 500 battle time, logs the endless flag and enemy level, and resets the hero level table,
 * equipment slots and assist score. OnLoad gives heroes a skill cooldown attribute and starts
 * LoadLevelByHomeGuard. That coroutine builds a timestamped spawn schedule for every wave, sorts
 * it, then advances a clock frame by frame to create each enemy at its time while updating
 * Progress. Enemy deaths feed UpdateScore, which raises the assist level. The public
 * UpdateUnitLevel and UpdateEquip push hero level and equipment effects into battle data and
 * skills.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class HomeGuardBattleField : NormalBattleField
    {
        public override BattleType BattleType => BattleType.HomeGuard;
        public override ETModel.TeamType TeamType => (ETModel.TeamType)(int)ETModel.TeamType.Hero;

        /// <summary>
        /// When true, every spawned enemy takes EnemyLevel plus ExtMonsterLv instead of its own
        /// config level.
        /// </summary>
        public bool IsEndless;
        public int EnemyLevel;

        /// <summary>
        /// This is the cap on the stored hero levels. Heroes are stored from 1, so each hero can be
        /// raised at most four times.
        /// </summary>
        const int MaxUnitLevel = 5;

        /// <summary>
        /// Keyed by UnitIID. Only heroes present at battle entry get a row, so UpdateUnitLevel
        /// returns false for any other id.
        /// </summary>
        Dictionary<long, int> m_UnitLevel = new Dictionary<long, int>();
        /// <summary>
        /// Maps a 1-based slot number, handed out in order, to the equipment config Id currently
        /// held in that slot.
        /// </summary>
        Dictionary<int, int> m_Equip = new Dictionary<int, int>();

        /// <summary>
        /// The score is cumulative and is never reduced when m_AssistLevel rises. GetAssistProgress
        /// measures it from the previous level's Score threshold.
        /// </summary>
        int m_AssistScore = 0;//援军分数
        int m_AssistLevel = 0;//援军出场等级

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            BattleTime = 500;
            FillLogDb.SetBoolean("isEndless", IsEndless);
            FillLogDb.SetInt("enemyLevel", EnemyLevel);
            // Fresh dictionaries on every entry, so levels and slots from an earlier battle on the
            // same field do not carry over.
            m_Equip = new Dictionary<int, int>();
            m_UnitLevel = new Dictionary<long, int>();
            var units = PlayerTeam.GetUnitDatas();
            foreach (var unit in units)
            {
                if (unit.IsHero)
                {
                    // Every hero starts at stored level 1. GetUnitLevel reports this as 2.
                    m_UnitLevel[unit.UnitIID] = 1;
                }
            }
            m_AssistScore = 0;
            m_AssistLevel = 0;
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            IsEndless = data.QueryBoolean("isEndless");
            EnemyLevel = data.QueryInt("enemyLevel");
        }
        protected override void OnLoad()
        {
            var units = PlayerTeam.GetUnitDatas();
            foreach (var unit in units)
            {
                if (unit.IsHero)
                {
                    var subUnit = PlayerTeam.GetSubUnit(unit.UnitIID);
                    if (subUnit != null)
                    {
                        // Only heroes that already have a sub-unit get the cooldown value. It goes
                        // into the HomeGuardBuff group.
                        subUnit.BattleData.Groups.Refresh(AttrGroupType.HomeGuardBuff, nameof(UnitAttr.SkillCD), CommonConfig.HomeGuardCd);
                    }
                }
            }

            // Fire-and-forget: OnLoad returns at once while spawning continues on the coroutine.
            LoadLevelByHomeGuard().Coroutine();
        }

        public override TeamData CreateTeam(DData data, bool isEnemy)
        {
            TeamData teamData = GetTeam(isEnemy);
            // The current team for this side is removed before the HomeGuardTeamData replacement
            // is built from data. The replacement is then stored as EnemyTeam or PlayerTeam.
            RemoveTeam(teamData);

            BattleCamp battleCamp = isEnemy ? BattleCamp.Enemy : BattleCamp.Player;
            FightCamp fightCamp = GetFightCamp(battleCamp);

            teamData = TeamData.Create<HomeGuardTeamData>(this, this, battleCamp);
            ((HomeGuardTeamData)teamData).SetFightCamp(fightCamp, 1);

            teamData.SetData(data);
            teamData.Refresh();

            if (isEnemy)
            {
                EnemyTeam = teamData as BattleTeamData;
            }
            else
            {
                PlayerTeam = teamData as BattleTeamData;
            }

            // Skipped when DamageCount is null.
            DamageCount?.RefreshTeam(teamData);

            return teamData;
        }

        private async ETVoid LoadLevelByHomeGuard()
        {
            // Declared outside the try so the release action and the spawn loop share one
            // reference. That reference is set to null once released.
            Dictionary<LevelDetailConfig, IntArray> randomTime = null;
            try
            {
                int interval = LevelConfig.Interval.MicroSec();
                var preloadProgress = FixHelper.Zero;
                randomTime = new Dictionary<LevelDetailConfig, IntArray>();
                // randomTime is handed to LoadLevel. The schedule below reads it as per-detail,
                // per-spawn time offsets, indexed by spawn number.
                SetEnemyMaxHp(LoadLevel(ExtMonsterLv, LevelDict, randomTime, out preloadProgress));

                preloadProgress = preloadProgress + (LevelConfig.Wave - 1) * interval / 1000;
                // Disposes each offset array once and then nulls the dictionary. Running it both
                // from token cancellation and at the normal end therefore disposes nothing twice.
                Action releaseRandomTime = () =>
                {
                    if (randomTime != null)
                    {
                        foreach (var item in randomTime.Values)
                        {
                            item.Dispose();
                        }
                        randomTime = null;
                    }
                };
                LoadToken.Token.Register(releaseRandomTime);

                // Loading stops here if the battle preload reports false.
                if (!await BattleInfo.PreloadBattle())
                {
                    return;
                }
                // Default wait for loop-type battles. Each team entry with a delay overwrites it,
                // so the last such entry in the schedule wins.
                long loopTime = 5000;

                // EnemyLv ends up as the level of the first Orchin-type detail met in wave order,
                // or 0 if there is none.
                EnemyLv = 0;

                var loadList = new List<BattleLoadInfo>();
                var waveTimeDict = new Dictionary<int, long>();
                // preTime carries the latest spawn time of the previous wave, so each wave's times
                // start where the last one ended. Waves missing from LevelDict are skipped.
                for (int wave = 1, preTime = 0; wave <= LevelConfig.Wave; wave++)
                {
                    if (LevelDict.ContainsKey(wave))
                    {
                        var config = LevelDict[wave];
                        var maxTime = 0;
                        waveTimeDict[wave] = 0;
                        for (int j = 0; j < config.Count; j++)
                        {
                            var levelDetail = config[j];
                            if (levelDetail.IsTeam)//怪物编组
                            {
                                if (levelDetail.Delay.Length > 0)
                                {
                                    loopTime = levelDetail.Delay[0].MicroSec();
                                }
                            }
                            else
                            {
                                if (EnemyLv == 0)
                                {
                                    var unitCfg = UnitConfigCategory.Instance.Get(levelDetail.UnitID);
                                    if (unitCfg != null && unitCfg.MonsterType == MonsterType.Orchin)
                                    {
                                        EnemyLv = levelDetail.Level;
                                    }
                                }
                                int stepTime = 0;
                                // stepTime adds 100 for spawns in the first half and 800 after
                                // that. Example with Num = 4: the steps are 100, 200, 1000 and
                                // 1800. Each Time is preTime + stepTime + spawnTime.
                                for (int i = 0; i < levelDetail.Num; i++)
                                {
                                    //赋值时间戳信息
                                    if (i == 0)
                                    {
                                        stepTime = 0;
                                    }
                                    // Delays cycle through the Delay array by spawn index, and an
                                    // empty array gives 0. For example, Delay of length 2 with Num
                                    // 3 uses entries 0, 1, 0.
                                    var spawnTime = levelDetail.Delay.Length == 0 ? 0 : levelDetail.Delay[i % levelDetail.Delay.Length].MicroSec();
                                    if (randomTime != null)
                                    {
                                        // A random offset is added only when this detail has more
                                        // than i offsets recorded.
                                        spawnTime += randomTime.ContainsKey(levelDetail) && randomTime[levelDetail].Count > i ? randomTime[levelDetail][i] : 0;
                                    }
                                    stepTime += ((i + 1f) / levelDetail.Num <= 0.5f ? 100 : 800);

                                    var info = new BattleLoadInfo() { Wave = wave, DetailIndex = j, Index = i, Time = preTime + stepTime + spawnTime };
                                    loadList.Add(info);
                                    if (maxTime < info.Time)
                                    {
                                        maxTime = (int)info.Time;
                                    }
                                }
                            }
                        }
                        // Stores the wave's span, which the progress formula later uses as its
                        // denominator.
                        waveTimeDict[wave] = maxTime - preTime;
                        preTime = maxTime;
                    }
                }

                // Sorts by the ulong key from HomeBattleLoadSort, so creation order follows that
                // key rather than insertion order.
                SortHelper.SortQ(loadList, HomeBattleLoadSort);

                // Seeded with the level's Id, so the rows picked for a given level repeat from run
                // to run.
                RandomX randomHelper = new RandomX(LevelConfig.Id);

                long passTime = 0;
                long wavePass = 0;
                Fix64 preProgress = FixHelper.Zero;
                CurWave = 1;
                for (int i = 0; i < loadList.Count; i++)
                {
                    if (IsOver)
                    {
                        break;
                    }
                    var item = loadList[i];
                    var config = LevelDict[item.Wave][item.DetailIndex];

                    //此处不敢随便优化，因为有时会是预加载过的单位，不能直接continue
                    if (!IsPreLoadUnit(config.UnitID))
                    {
                        // The row is chosen before waiting, so the random sequence advances once
                        // for each unit that is not preloaded.
                        var row = GetRow(randomHelper, item.Index, config);
                        // delayTime is the gap between this spawn's scheduled Time and the clock
                        // so far. The loop waits one frame per step and moves the clock by
                        // FixHelper.MicroSec(0.2f), clamping the last step so the clock lands
                        // exactly on item.Time.
                        var delayTime = item.Time - passTime;
                        long delayPass = 0;
                        while (delayTime > delayPass)
                        {
                            // A false result from the wait means the load token ended the wait,
                            // and the whole coroutine returns.
                            if (!await FrameTimer.WaitAsync(0, LoadToken.Token))
                            {
                                return;
                            }
                            // This break only leaves the wait, so the current unit is still
                            // created below. The outer IsOver check then stops the rest.
                            if (IsOver)
                            {
                                break;
                            }
                            long tempPass = FixHelper.MicroSec(0.2f);
                            if (delayPass + tempPass > delayTime)
                            {
                                tempPass = delayTime - delayPass;
                            }
                            delayPass += tempPass;
                            passTime += tempPass;
                            wavePass += tempPass;
                            // Progress is the fraction of the current wave spread over Wave - 1
                            // stages. Example with Wave = 5, span 4000 and wavePass 1000: 0 +
                            // 1000/4000/4 = 0.0625. CurWave is updated below, so the wait before a
                            // new wave's first spawn is still measured against the previous wave's
                            // span.
                            Progress = preProgress + wavePass * 1f / waveTimeDict[CurWave] / (LevelConfig.Wave - 1);
                            if (Progress > FixHelper.One)
                            {
                                Progress = FixHelper.One;
                            }
                        }
                        var level = IsEndless ? EnemyLevel + ExtMonsterLv : config.Level + ExtMonsterLv;
                        if (CurWave != config.Wave)
                        {
                            // On a wave change, Progress jumps to (wave - 1)/(Wave - 1); wave 3 of
                            // 5 gives 0.5. wavePass then restarts from zero.
                            preProgress = (config.Wave - FixHelper.One) * FixHelper.One / (LevelConfig.Wave - FixHelper.One);
                            Progress = Fix64.Min((Fix64)FixHelper.One, preProgress);
                            wavePass = 0;
                        }
                        CurWave = config.Wave;
                        var unitData = BattleUnit.CreateEnemyUnitData(config.UnitID, level);

                        if (unitData != null)
                        {
                            // Order of attribute setup: HP and attack come from the monster type
                            // and level, Def and Res are then set to 0, config.Other is applied,
                            // and finally speed is set to 0.75.
                            unitData.SetSpecialValue(GetEnemyBattleData(unitData.RefData.MonsterType, unitData.Level), false);
                            unitData.BattleData.SetSpecialAttr(nameof(UnitAttr.Def), 0);
                            unitData.BattleData.SetSpecialAttr(nameof(UnitAttr.Res), 0);
                            unitData.SetSpecialValue(config.Other);
                            unitData.BattleData.SetSpecialAttr(nameof(UnitAttr.Speed), (Fix64)0.75f, false);
                            SubUnit unit = BattleUnit.LoadEnemy(row, unitData, LevelBirthDirect.None);
                            // Each death passes the monster type to UpdateScore, which drives the
                            // assist meter.
                            unit.OnDying += () =>
                            {
                                UpdateScore(unit.UnitData.RefData.MonsterType);
                            };
                            // When several bosses spawn, Boss holds the last one created.
                            if (unit.IsBoss)
                            {
                                Boss = unit;
                            }
                            MsgManager.Publish("MonsterAppear", config.UnitID, level);
                        }
                    }
                }
                // After the last spawn, CurWave moves one past the final wave.
                CurWave++;
                // Loop-type battles wait loopTime before the load state is refreshed. A cancelled
                // wait ends the coroutine.
                if (IsLoopType(BattleKind) && loopTime > 0)
                {
                    if (!await FrameTimer.WaitAsync(loopTime, LoadToken.Token))
                    {
                        return;
                    }
                }
                // Normal completion releases the offsets here; the token registration covers
                // cancellation.
                releaseRandomTime();
                RefreshLoadState();
            }
            catch (Exception ee)
            {
                Log.Error(ee);
            }
        }

        protected ulong HomeBattleLoadSort(BattleLoadInfo info)
        {
            // Higher bit ranges dominate the comparison, so the key orders by wave, then time,
            // then detail index, then spawn index. This holds as long as each value fits its
            // width: 10 bits for Index, DetailIndex and Wave, and 31 bits for Time.
            ulong result = 0;
            result.SetSortValueBits(0, 10, info.Index);
            result.SetSortValueBits(10, 20, info.DetailIndex);
            result.SetSortValueBits(20, 51, info.Time);
            result.SetSortValueBits(51, 61, info.Wave);
            return result;
        }

        /// <summary>
        /// Builds enemy stats linearly from level: hp = StartHp + UpHp * level, and attack =
        /// StartAtk + UpAtk * level is written to both Atn and Int. Example: StartHp 1000, UpHp 50
        /// and level 10 give 1500. With no config for the type, an empty DData is returned.
        /// </summary>
        private DData GetEnemyBattleData(MonsterType type, int level)
        {
            DData data = new DData();
            var config = HomeGuardEnemyAttrConfigCategory.Instance.GetConfig((int)type);
            if (config != null)
            {
                Fix64 hp = (Fix64)config.StartHp;
                hp += config.UpHp * level;
                data.Set(nameof(UnitAttr.Hp), hp);
                int atk = config.StartAtk;
                atk += config.UpAtk * level;
                data.Set(nameof(UnitAttr.Atn), atk);
                data.Set(nameof(UnitAttr.Int), atk);
            }
            return data;
        }

        /// <summary>
        /// Raises a tracked hero by one level and returns false once the stored level is
        /// MaxUnitLevel. The config is fetched by the level before the increment. The counter still
        /// rises, and true is returned, even when the config or sub-unit is missing, though no
        /// attributes change then.
        /// </summary>
        public bool UpdateUnitLevel(long iid)
        {
            if (m_UnitLevel.ContainsKey(iid))
            {
                int level = m_UnitLevel[iid];
                if (level + FixHelper.IntOne <= MaxUnitLevel)
                {
                    var unitData = PlayerTeam.GetSubUnit(iid);
                    var config = HomeGuardHeroLevelConfigCategory.Instance.Get(level);
                    if (config != null && unitData != null)
                    {
                        // The three level bonuses are added into the HomeGuard group; the two
                        // percentage values are divided by FixHelper.HundredInt.
                        unitData.UnitData.Groups.Refresh(AttrGroupType.HomeGuard, group =>
                        {
                            group.AddAttr(nameof(UnitAttr.NormalDamage), config.NormalDamage / FixHelper.HundredInt);
                            group.AddAttr(nameof(UnitAttr.AtkCount), (Fix64)config.AtkCount);
                            group.AddAttr(nameof(UnitAttr.MainSkillEffAttr), config.MainSkillEff / FixHelper.HundredInt);
                        });
                        //玩家职业攻击提升
                        var groupType = AttrType.BuildKey(AttrGroupType.HomeGuard, (int)unitData.UnitData.UnitJob);
                        Fix64 Percent = 0;
                        switch (unitData.UnitData.UnitJob)
                        {
                            case UnitJob.Mage:
                                Percent = PlayerTeam.Castle.BattleData.QueryFix64(nameof(CommonConfig.HomeGuardMageAtkUp));
                                break;
                            case UnitJob.Archer:
                                Percent = PlayerTeam.Castle.BattleData.QueryFix64(nameof(CommonConfig.HomeGuardArcherAtkUp));
                                break;
                            case UnitJob.Summoner:
                                Percent = PlayerTeam.Castle.BattleData.QueryFix64(nameof(CommonConfig.HomeGuardSummonerAtkUp));
                                break;
                            case UnitJob.Vanguard:
                                Percent = PlayerTeam.Castle.BattleData.QueryFix64(nameof(CommonConfig.HomeGuardVanguardAtkUp));
                                break;
                            case UnitJob.Guardian:
                                Percent = PlayerTeam.Castle.BattleData.QueryFix64(nameof(CommonConfig.HomeGuardGuardianAtkUp));
                                break;
                        }
                        if (Percent > 0)
                        {
                            PlayerTeam.BattleData.Groups.Refresh(groupType, $"{unitData.UnitData.UnitJob}AtkPercent", Percent);
                        }
                        //满级攻击提升
                        if (level + FixHelper.IntOne == MaxUnitLevel)
                        {
                            Percent = PlayerTeam.Castle.BattleData.QueryFix64(nameof(CommonConfig.HomeGuardMaxAtkUp));
                            if (Percent > 0)
                            {
                                unitData.BattleData.Groups.Refresh(AttrGroupType.HomeGuardBuff, nameof(UnitAttr.AtkPercent), Percent);
                            }
                        }

                        // These values are seeded by UpdateEquip for equipment with IconType 2. A
                        // hero without that seed reads 0 and skips the upgrade.
                        int holy = unitData.BattleData.QueryInt("HomeGuardHoly");
                        int upHolyLevel = unitData.BattleData.QueryInt("HomeGuardHolyLevel");
                        if (holy > 0)
                        {
                            //天赋技能升级
                            for (int i = 0; i < CommonConfig.HomeGuardHolyUpLevle.Length; i++)
                            {
                                var levleConfig = CommonConfig.HomeGuardHolyUpLevle[i];
                                // When the new level matches an entry, the skill is swapped. At
                                // holy level 1 the id becomes id * 10 + 2, so 123 becomes 1232;
                                // after that each upgrade adds 1, so 1232 becomes 1233.
                                if (level + FixHelper.IntOne == levleConfig)
                                {
                                    unitData.SkillComponent.RemoveSkill(holy);
                                    if (upHolyLevel == FixHelper.IntOne)
                                    {
                                        holy = holy * FixHelper.TenInt + 2;
                                    }
                                    else
                                    {
                                        holy += FixHelper.IntOne;
                                    }
                                    unitData.SkillComponent.AddBehave(holy.ToString());
                                    unitData.BattleData.SetOther("HomeGuardHolyLevel", upHolyLevel + FixHelper.IntOne);
                                    unitData.BattleData.SetOther("HomeGuardHoly", holy);
                                }
                            }
                        }
                    }
                    m_UnitLevel[iid] = level + FixHelper.IntOne;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the stored level plus one, so a freshly entered hero stored at 1 reports 2.
        /// Untracked ids report 0.
        /// </summary>
        public int GetUnitLevel(long iid)
        {
            if (m_UnitLevel.ContainsKey(iid))
            {
                return m_UnitLevel[iid] + FixHelper.IntOne;
            }
            return 0;
        }

        /// <summary>
        /// Base equipment always takes a new slot. Other equipment replaces the slot whose current
        /// Id equals config.Parent, and only the first such slot is checked and returned. False
        /// means no slot holds the parent.
        /// </summary>
        public bool UpdateEquip(HomeGuardEquipConfig config)
        {
            if (config.IsBaseEquip)
            {
                // Slots are never removed, so Count + 1 hands out 1, 2, 3 in order and never
                // collides with an existing key.
                var slot = m_Equip.Count + 1; ;
                m_Equip.Add(slot, config.Id);
                PlayerTeam.BattleData.Groups.Refresh(AttrType.BuildKey(AttrGroupType.HomeGuardEquip, slot), group =>
                {
                    group.SetAttr(config.Attr, config.AttrValue);
                });
                return true;
            }
            foreach (var item in m_Equip)
            {
                if (item.Value == config.Parent)
                {
                    // The method returns right after this write, so the dictionary enumeration
                    // never continues past a change to it.
                    m_Equip[item.Key] = config.Id;
                    var groupType = AttrType.BuildKey(AttrGroupType.HomeGuardEquip, item.Key);
                    // The slot's group is cleared first so the parent item's attribute does not
                    // remain alongside the upgrade's.
                    PlayerTeam.BattleData.Groups.Clear(groupType);
                    PlayerTeam.BattleData.Groups.Refresh(groupType, group =>
                    {
                        group.SetAttr(config.Attr, config.AttrValue);
                    });
                    if (!string.IsNullOrEmpty(config.UpAttr))
                    {
                        PlayerTeam.Castle.BattleData.SetOther(config.UpAttr, config.UpAttrValue);
                    }
                    if (!string.IsNullOrEmpty(config.Behave))
                    {
                        // IsAll gives the behaviour to the castle's sub-unit. Otherwise it goes to
                        // every unit whose job equals config.Job, and a Job of 0 matches every
                        // unit.
                        if (config.IsAll)
                        {
                            PlayerTeam.Castle.SubUnit.SkillComponent.AddBehave(config.Behave);
                        }
                        else
                        {
                            var units = PlayerTeam.GetUnitDatas();
                            for (int i = 0; i < units.Count; i++)
                            {
                                if ((int)units[i].UnitJob == config.Job || config.Job == 0)
                                {
                                    var sunit = PlayerTeam.GetSubUnit(units[i].UnitIID);
                                    if (sunit != null) 
                                    {
                                        sunit.SkillComponent.AddBehave(config.Behave);
                                    }
                                    //天赋
                                    if (config.IconType == 2)
                                    {
                                        sunit?.BattleData.SetOther("HomeGuardHolyLevel", FixHelper.IntOne);
                                        // If Behave is not an integer, holy is stored as 0, and
                                        // UpdateUnitLevel then performs no skill upgrade for that
                                        // unit.
                                        int.TryParse(config.Behave, out int holy);
                                        sunit?.BattleData.SetOther("HomeGuardHoly",holy);
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        private void UpdateScore(MonsterType type)
        {
            // The threshold is that of the next assist level. With no such config the meter is
            // full and kills no longer count.
            var config = HomeGuardScoreConfigCategory.Instance.Get(m_AssistLevel + FixHelper.IntOne);
            if (config != null)
            {
                switch (type)
                {
                    case MonsterType.Orchin:
                        m_AssistScore++;
                        break;
                    case MonsterType.Elite:
                        m_AssistScore += FixHelper.IntTwo;
                        break;
                    case MonsterType.Boss:
                        // A boss sets the score straight to the threshold, which guarantees a
                        // level-up. Any one kill raises the level by at most one, even if the
                        // score passes several thresholds.
                        m_AssistScore = config.Score;
                        break;
                }
                if (m_AssistScore >= config.Score)
                {
                    m_AssistLevel++;
                }
            }
        }

        public bool CheckAssistLevel(int value)
        {
            return value == m_AssistLevel;
        }

        public int GetAssistLevel()
        {
            return m_AssistLevel;
        }

        public float GetAssistProgress()
        {
            // Fraction from the previous threshold to the next. Example: previous 10, next 25,
            // score 16 gives 6/15 = 0.4. Past the last level it returns a full 1, and a missing
            // previous config counts as 0.
            var cur = HomeGuardScoreConfigCategory.Instance.Get(m_AssistLevel + FixHelper.IntOne);
            if (cur == null)
            {
                return FixHelper.OneF;
            }
            var pre = HomeGuardScoreConfigCategory.Instance.Get(m_AssistLevel);
            int startScore = pre?.Score ?? 0;
            return (m_AssistScore - startScore) * 1f / (cur.Score - startScore);
        }
    }
}
