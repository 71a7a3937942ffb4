/*
 * A battlefield whose enemy side, for up to five waves, is built from level configs selected by
 * boss index and BattleInfo.Level, with unit levels and quality raised as the level grows. Its
 * parameters arrive as an int array through OnConfig, or are restored from logged data by FillData
 * and PreFillOtherData. Entering battle logs those parameters, sets 180 seconds, and applies
 * behaviours to both castles, adding the boss's skill behaviours on wave 5. Ending the battle
 * records the team caches before the base result handling.
 */
using ETModel;

namespace ETHotfix
{
    public class VoidClashBattleField : PlayerBattleField
    {
        /// <summary>
        /// Holds the same ids that OnEnterBattle applies to the castles as strings.
        /// </summary>
        public static readonly int[] CommonBuffs = {106001, 106011, 106021, 106031, 106041};
        protected int m_TeamType;
        /// <summary>
        /// One-based; it indexes BossSkill and selects the hero id in GetTeamDb.
        /// </summary>
        public int m_BossIndex;
        public int BaseIndex;
        public int ThemeId;
        public override BattleType BattleType => BattleType.VoidClash;
        public override bool BeforeBattleResult => true;
        public override bool CloseTacticsSet => true;
        public override bool OverIfAnyFail => true;
        public override bool IsReplay => true;
        /// <summary>
        /// Casts the value stored by OnConfig.
        /// </summary>
        public override TeamType TeamType => (TeamType) m_TeamType;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            FillLogDb.SetInt("cpt", BattleInfo.Chapter);
            FillLogDb.SetInt("lv", BattleInfo.Level);
            FillLogDb.SetInt("bossIndex", m_BossIndex);
            FillLogDb.SetInt("baseIndex", BaseIndex);
            FillLogDb.SetInt("Theme", ThemeId);
            FillLogDb.SetInt("overwave", BattleField.BattleInfo.Wave);
            base.OnEnterBattle();
            BattleTime = 180;
            // On wave 5 the boss's skill id plus 1, 2 and 3 are applied, so an id of 700 gives
            // "701", "702" and "703".
            if (this.BattleInfo.Wave == 5)       
            {
                var config = VoidClashBattleConfigCategory.Instance.Get(ThemeId);
                if (config != null)
                {
                    var bossInd = config.BossSkill[m_BossIndex - 1];
                    for (int i = 1; i <= 3; i++)
                    {
                        EnemyTeam.Castle.RefreshBehave((bossInd + i).ToString());
                    }
                }
            }

            // The player castle gets 106011 and the enemy castle gets the other four.
            EnemyTeam.Castle.RefreshBehave("106001");
            PlayerTeam.Castle.RefreshBehave("106011");
            EnemyTeam.Castle.RefreshBehave("106021");
            EnemyTeam.Castle.RefreshBehave("106031");
            EnemyTeam.Castle.RefreshBehave("106041");

        }

        public override void OverBattle()
        {
            // The enemy cache is saved only on a loss; the player cache is always saved, and both
            // happen before base.OverBattle.
            if (!IsWin)
            {
                FillLogDb.SetData("eteamcacheEnd", GetTeamCache(true));
            }

            FillLogDb.SetData("teamcacheEnd", GetTeamCache(false));
            base.OverBattle();
        }

        protected override string GetCacheUnitKey(UnitData unitData)
        {
            return SingleComponent<BattleValueComponent>.Instance.Long2Str(unitData.UnitIID);
        }

        protected override DData GetTeamUnitCache(SubUnit unit)
        {
            if (null == unit)
                return null;
            // Armor units are left out of the cache.
            if (unit.IsArmor)
                return null;
            return base.GetTeamUnitCache(unit);
        }

        public override DData GetTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                // There are at most five enemy waves.
                if (wave > 5)
                    return null;
                
                var heroID = 0;
                // Boss indexes 1 to 9 map to hero ids; any other value leaves 0.
                switch (m_BossIndex)
                {
                    case 1: heroID = 380000; break;
                    case 2: heroID = 381000; break;
                    case 3: heroID = 382000; break;
                    case 4: heroID = 383000; break;
                    case 5: heroID = 384000; break;
                    case 6: heroID = 385000; break;
                    case 7: heroID = 386000; break;
                    case 8: heroID = 387000; break;
                    case 9: heroID = 388000; break;
                }

                var levelIds = GetVoidClashBattleId();
                // GetVoidClashBattleId returns five ids, so waves 1 to 5 each find one at
                // levelIds[wave - 1].
                if (levelIds.Length < wave)
                    return null;
                var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(heroID, levelIds[wave - 1]);
                var res = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
                res?.SetInt("wave", wave);
                //关卡敌人调整
                var level = 1 + (this.BattleInfo.Level - 1) + (wave - 1) / 3;
                var thresholds = new[] { 1, 100, 145, 165, 185, 205, 255, 280, 315, 350, 10000 };
                var stars = new[] { 3, 3, 41, 42, 43, 44, 5, 51, 52, 53, 53 };
                var star = stars[0];
                // The first threshold not below level picks the star. 101 stops at 145 and gives
                // 41, and level 1 gives 3; above 10000 nothing matches and star stays 3.
                for (int i = 0; i < thresholds.Length; i++)
                {
                    if (level <= thresholds[i])
                    {
                        star = stars[i];
                        break;
                    }
                }
                
                var data = res.QueryData("team");
                var dbs = data?.QueryDataList("SlotInfos");
                if (dbs != null)
                {
                    foreach (var db in dbs)
                    {
                        var slot = db.QueryInt("Slot");
                        // Slots 301, 302 and 304 are unchanged, slot 10000 gets only the level,
                        // and every other slot gets both level and quality.
                        switch (slot)
                        {
                            case 301:
                            case 304:
                                break;
                            default:
                                if (slot != 302)
                                {
                                    db?.SetInt("Level", level);
                                    if (slot != 10000)
                                    {
                                        db?.SetInt("Quality", star);
                                    }
                                }

                                break;
                        }
                    }
                    data.Set("SlotInfos", dbs);
                    res.Set("team", data);
                }
                return res;
            }

            return base.GetTeamDb(battleCamp, wave);
        }

        /// <summary>
        /// Returns five consecutive ids ending at five times the level's last digit, with a digit
        /// of 0 counted as 10. Level 23 gives 11 to 15, and level 20 gives 46 to 50.
        /// </summary>
        public int[] GetVoidClashBattleId()
        {
            int[] levels = new int[5];
            var level = this.BattleInfo.Level % 10;
            if (level == 0)
                level = 10;
            level *= 5;
            for (int i = 0; i < 5; i++)
            {
                levels[i] = level - (5 - i - 1);
            }
            return levels;
        }

        public override DData GetFullTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                // A null from GetTeamDb passes through, so callers see that a wave has no team.
                var data = GetTeamDb(battleCamp, wave);
                if (data == null)
                    return null;
                return new DData("team", data);
            }

            return base.GetFullTeamDb(battleCamp, wave);
        }

        protected override void OnConfig(object args)
        {
            if (args == null)
            {
                return;
            }

            // The array holds boss index, theme, base index and team type, in that order, so it
            // needs at least four entries.
            var ary = (int[]) args;
            m_BossIndex = ary[0];
            ThemeId = ary[1];
            BaseIndex = ary[2];
            m_TeamType = ary[3];
        }

        /// <summary>
        /// Restores the values logged in OnEnterBattle; team type is not among them.
        /// </summary>
        public override void FillData(DData data)
        {
            base.FillData(data);
            BattleInfo.Chapter = data.QueryInt("cpt");
            BattleInfo.Level = data.QueryInt("lv");
            m_BossIndex = data.QueryInt("bossIndex");
            ThemeId = data.QueryInt("Theme");
            BaseIndex = data.QueryInt("baseIndex");
        }
        

        /// <summary>
        /// Restores the same keys as FillData.
        /// </summary>
        public override void PreFillOtherData(DData data)
        {
            base.PreFillOtherData(data);
            BattleInfo.Chapter = data.QueryInt("cpt");
            BattleInfo.Level = data.QueryInt("lv");
            m_BossIndex = data.QueryInt("bossIndex");
            ThemeId = data.QueryInt("Theme");
            BaseIndex = data.QueryInt("baseIndex");
        }
    }
}
