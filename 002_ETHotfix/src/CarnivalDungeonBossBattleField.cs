/*
 * Runs a PvE boss fight where the boss revives with a new hit-point pool each time it dies, until
 * the last phase in the theme's config. Theme and degree arrive through OnConfig as an int array
 * or through FillData from saved data, and OnEnterBattle writes the same keys to the log record.
 * OnLoad starts LoadLevel, which resets Step to 1, spawns and places the boss, and hooks
 * OnBossDying. Each death raises Step and refills the boss from the next config entry until
 * GetMaxStep is reached. Step is the shared cursor: GetBossConfigValue reads entry Step - 1, so
 * Step must stay between 1 and the group's entry count.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CarnivalDungeonBossBattleField : BaseBattleField
    {
        /// <summary>
        /// Current boss phase, counted from 1. LoadLevel and OnDisposed reset it to 1, and each
        /// boss death below the maximum raises it by one.
        /// </summary>
        public int     Step;
        public int     ThemeId;
        protected int  m_Degree;

        public override BattleType BattleType => BattleType.CarnivalDungeonBoss;
        public override ETModel.TeamType TeamType => ETModel.TeamType.PVE1;
        /// <summary>
        /// False when BattleInfo or its Player is null; otherwise follows the player's unlock check
        /// for the given id.
        /// </summary>
        public override bool BeforeBattleResult => BattleInfo?.Player?.IsUnlock(123) ?? false;
        public override bool AlwaysWin => true;
        public override bool IsBossDamage => true;

        public int Degree => m_Degree;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            // After the base teardown, leaves the phase cursor at 1 and drops the boss reference.
            Step = 1;
            Boss = null;
        }

        protected override void OnEnterBattle()
        {
            BattleTime = 90;

            // These keys match the ones FillData reads, so a log record can be fed back to rebuild
            // this battle.
            FillLogDb.SetInt("tId", ThemeId);
            FillLogDb.SetInt("degree", Degree);
            FillLogDb.SetInt("boss", BattleInfo.Other.QueryInt("BossID", 0));
            FillLogDb.SetInt("lv", BattleInfo.Level);

            base.OnEnterBattle();
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            ThemeId = data.QueryInt("tId", 0);
            m_Degree = data.QueryInt("degree", 0);
            BattleInfo.Level = data.QueryInt("lv", 0);
            // Stored in BattleInfo.Other because GetFirstEnemy and the log read the boss id from
            // there. LoadLevel later overwrites it with the theme's boss.
            BattleInfo.Other.SetInt("BossID", data.QueryInt("boss", 0));
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // Expects at least two entries: index 0 is the theme id and index 1 is the degree.
                int[] ints = (int[]) args;
                ThemeId    = ints[0];
                m_Degree   = ints[1];
            }
        }

        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        private async ETVoid LoadLevel()
        {
            try
            {
                // Must be set before GetBossConfigValue below, which reads config entry Step - 1,
                // so the first pool comes from entry 0.
                Step = 1;

                //关卡配置
                ThemesConfig themesConfig        = ThemesConfigCategory.Instance.Get(ThemeId);
                CarnivalDungeonLevelConfigCategory category = themesConfig.GetCategory3<CarnivalDungeonLevelConfigCategory>();
                // The group key combines degree and level; for example, degree 2 and level 3 give
                // 23.
                CarnivalDungeonLevelConfig         config   = category.GetGroup(Degree * 10 + BattleInfo.Level);
                SetEnemyMaxHp(GetBossConfigValue());

                //刷Boss
                int           level      = config.Level;
                int           bossId     = themesConfig.RefConfig;
                BattleInfo.Other.SetInt("BossID", bossId);
                
                UnitConfig bossConfig = UnitConfigCategory.Instance.Get(bossId);
                var        unitData   = BattleUnit.CreateEnemyUnitData(bossConfig.Id, level);
                // Overrides the unit's table hit points with the pool from the phase config,
                // truncated to int.
                unitData.BattleData.SetSpecialAttr(MyPropType.Hp, (Fix64) (int) GetEnemyMaxHp(), false);

                //刷boss
                int           maxRow = MapComponent.Instance.GetMaxRow(unitData.Site);
                // The boss spawns in the middle row; for example, 5 rows give row 2.
                int           row    = maxRow / 2;
                Boss = BattleUnit.LoadEnemy(row, unitData);
                DamageUnit = Boss.Id;

                if (unitData.IsCanMoveUnit)
                {
                    //boss站位
                    Fix3 position = Boss.Position;
                    if (Boss.RefData.IsClose)
                    {
                        //近战
                        Fix64 leftLimit      = Boss.GetMapLimit(true);
                        // Melee boss: starts from the left map limit and moves right by its attack
                        // range, minus its body width, plus 2.
                        position.x = leftLimit + Boss.UnitData.AtkArea - Boss.FullBodyWidth + 2;
                    }
                    else
                    {
                        //射手
                        Fix64 offset = BattleUnit.Castle.FullBodyWidth;
                        offset += Boss.UnitData.AtkArea;
                        // Ranged boss: stands one castle width plus its own attack range to the
                        // right of the castle.
                        position.x = BattleUnit.Castle.Position.x + offset;
                    }
                    Boss.Position = position;
                    Boss.RefreshPos();
                }

                //Boss死亡
                Boss.OnDying += OnBossDying;

                MsgManager.Publish("MonsterAppear", bossConfig.Id, level);

                // If preloading reports it did not finish, the load state is not refreshed.
                bool isLoadEnd = await BattleInfo.PreloadBattle();
                if (!isLoadEnd)
                    return;

                RefreshLoadState();
            }
            catch (Exception e)
            {
                // Any failure during loading is only logged, and the coroutine ends without
                // refreshing the load state.
                Log.Error(e);
            }
        }

        private void OnBossDying()
        {
            int maxStep = GetMaxStep();
            // At the last phase the boss is not revived; for example, with 3 entries the third
            // death returns here.
            if (Step >= maxStep)
                return;

            // Advances before reading config, so the next pool comes from the next entry: after
            // the first death, Step 2 reads entry 1.
            Step++;

            BattleField.MsgManager.Publish("DailyBossCreateBox", Boss.CenterPos);

            if (Step <= maxStep)
            {
                long bossHp = GetBossConfigValue();
                // Adds the new pool to the running enemy max HP rather than replacing it, so the
                // total covers all phases reached.
                AddEnemyMaxHp(bossHp);

                Boss.UnitData.BattleData.SetSpecialAttr(MyPropType.Hp, (Fix64) (int) bossHp, false);

                UnitLifeComponent unitLife = Boss.LifeComponent;
                // Refills after the new Hp attribute is set, so the boss revives with the new
                // pool.
                unitLife.FillHp();
                BattleField.RefreshTeamHp(Boss.TeamData);
            }
        }

        public override DData ExportQuickData(bool isFull = true)
        {
            var db = base.ExportQuickData(isFull);

            if (isFull)
            {
                // Degree is written only in full exports.
                db.SetInt("degree", Degree);
            }

            return db;
        }

        private long GetBossConfigValue()
        {
            ThemesConfig                       themesConfig = ThemesConfigCategory.Instance.Get(ThemeId);
            CarnivalDungeonConfigCategory         category     = themesConfig.GetCategory() as CarnivalDungeonConfigCategory;
            CarnivalDungeonGroupConfig groupConfig = category.GetGroup(m_Degree);
            // The index is Step - 1; Step 0 or a Step above the entry count would fall outside the
            // list.
            CarnivalDungeonConfig      config      = groupConfig.Configs[Step - 1];
            return config.Damage;
        }

        public int GetMaxStep()
        {
            ThemesConfig themesConfig = ThemesConfigCategory.Instance.Get(ThemeId);
            CarnivalDungeonConfigCategory         category     = themesConfig.GetCategory() as CarnivalDungeonConfigCategory;
            CarnivalDungeonGroupConfig groupConfig = category.GetGroup(m_Degree);
            return groupConfig.Configs.Count;
        }

        public override int GetFirstEnemy()
        {
            // Reads the boss id stored by FillData or LoadLevel, or 0 if neither has run.
            return BattleInfo.Other.QueryInt("BossID", 0);
        }
    }
}
