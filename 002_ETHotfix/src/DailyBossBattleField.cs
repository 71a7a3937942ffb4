/*
 * Runs a daily boss fight where the boss revives stronger after each death until the last config
 * step. FillData stores the boss id in BattleInfo.Other. OnEnterBattle gives the player damage
 * bonuses against the boss's weak races, and OnLoad starts LoadLevel, which spawns the boss at a
 * fixed level with step 1 HP and hooks OnBossDying. Each death advances Step, adds HP, raises
 * attack and attack speed, and keeps running totals in a buff on the boss. Step is exported in
 * full quick data and read back by CopyBattleResult.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class DailyBossBattleField : BaseBattleField
    {
        /// <summary>
        /// Current boss phase, counted from 1, used as the config key in GetBossConfig.
        /// </summary>
        public int  Step;

        /// <summary>
        /// Running totals of the per-step attack and attack-speed gains, copied into the boss's
        /// buff; cleared on dispose.
        /// </summary>
        private Fix64 m_AtkUp;
        private Fix64 m_AtkSpeedUp;

        public override BattleType      BattleType          => BattleType.DailyBoss;
        public override ETModel.TeamType      TeamType            => ETModel.TeamType.PVE1;
        public override bool            AlwaysWin           => true;
        public override bool            BeforeBattleResult  => true;
        public override bool            PreJumpBeforeFight  => true;
        public override bool            IsBossDamage        => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            Step         = 1;
            Boss         = null;
            m_AtkUp      = Fix64.zero;
            m_AtkSpeedUp = Fix64.zero;

        }

        protected override void OnEnterBattle()
        {
            BattleTime = 90;
            RefreshWeaks();
            FillLogDb.SetInt("boss", BattleInfo.Other.QueryInt("BossID", 0));
            base.OnEnterBattle();
        }

        private void RefreshWeaks()
        {
            var config = DailyBossWeakConfigCategory.Instance.Get(BattleInfo.Other.QueryInt("BossID", 0));
            // No weak config, or an empty list, adds no bonus.
            int[] weaks = config?.AddArray;
            if (weaks != null && weaks.Length != 0)
            {
                for (int i = 0; i < weaks.Length; i++)
                {
                    int race = weaks[i];
                    // The attribute name is built from the race enum name plus "FinalDamagePlus",
                    // so each weak race gets its own player-camp multiplier of 100 + BuffValue.
                    RefreshCampAttr(BattleCamp.Player, $"{(UnitRace) race}FinalDamagePlus",
                        Fix64.hundred + config.BuffValue, (long) MyPropCoefficient.Last);
                }
            }
        }

        public override void FillData(DData data)
        {
            // Only the boss id is read from the data.
            BattleInfo.Other.SetInt("BossID", data.QueryInt("boss", 0));
        }

        public override DData ExportQuickData(bool isFull = true)
        {
            var db   = base.ExportQuickData(isFull);

            if (isFull)
            {
                // CopyBattleResult reads this "step" key back.
                db.SetInt("step", Step);
            }

            return db;
        }

        public override void CopyBattleResult(DData db)
        {
            base.CopyBattleResult(db);
            Step = db.QueryInt("step", 0);
        }

        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        private async ETVoid LoadLevel()
        {
            try
            {
                // Reset first so GetBossConfig returns the step 1 entry.
                Step = 1;

                ADailyBossConfig config = GetBossConfig();
                SetEnemyMaxHp(config.Hp);

                UnitConfig bossConfig = UnitConfigCategory.Instance.Get(BattleInfo.Other.QueryInt("BossID", 0));

                // The boss level is fixed at 120.
                int level = 120;
                var unitData   = BattleUnit.CreateEnemyUnitData(bossConfig.Id, level);
                unitData.BattleData.SetSpecialAttr(MyPropType.Hp, (Fix64) (int) GetEnemyMaxHp(), false);

                //刷boss
                int     maxRow = MapComponent.Instance.GetMaxRow(unitData.Site);
                int     row    = maxRow / 2;
                Boss = BattleUnit.LoadEnemy(row, unitData);
                DamageUnit = Boss.Id;

                if (unitData.IsCanMoveUnit)
                {
                    //boss站位
                    Fix3 position = Boss.Position;
                    if (Boss.RefData.IsClose)
                    {
                        //近战
                        Fix64   leftLimit      = Boss.GetMapLimit(true);
                        position.x = leftLimit + Boss.UnitData.AtkArea - Boss.FullBodyWidth + 2;
                    }
                    else
                    {
                        //射手
                        Fix64 offset = BattleUnit.Castle.FullBodyWidth;
                        offset += Boss.UnitData.AtkArea;
                        position.x = BattleUnit.Castle.Position.x + offset;
                    }

                    Boss.Position = position;
                    Boss.RefreshPos();
                }

                //Boss死亡
                Boss.OnDying += OnBossDying;

                MsgManager.Publish("MonsterAppear", bossConfig.Id, level);

                // Preload is asked for move entry here; if it does not finish, the load state is
                // not refreshed.
                bool isLoadEnd = await BattleInfo.PreloadBattle(true);
                if (!isLoadEnd)
                    return;

                RefreshLoadState();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void OnBossDying()
        {
            int maxStep = GetMaxStep();
            // On the last step the boss is not revived.
            if (Step >= maxStep)
                return;

            // Raised before GetBossConfig, so the revived boss uses the next step's entry.
            Step++;

            BattleField.MsgManager.Publish("DailyBossCreateBox", Boss.CenterPos);

            if (Step <= maxStep)
            {
                ADailyBossConfig config = GetBossConfig();
                AddEnemyMaxHp(config.Hp);
                // Config gains are percentages; for example, AtkUp 20 becomes 0.2, applied to both
                // attack-percent stats.
                Fix64 atkUp      = config.AtkUp / Fix64.hundred;
                Fix64 atkSpeedUp = config.AtkSpeedUp / Fix64.hundred;
    
                ((Charater) Boss.UnitAttr).Refresh(MyPropType.AtnPercent,
                    PropertyValue.Create(atkUp, true));
                ((Charater) Boss.UnitAttr).Refresh(MyPropType.IntPercent,
                    PropertyValue.Create(atkUp, true));
                ((Charater) Boss.UnitAttr).Refresh(MyPropType.AtkSpeed,
                    PropertyValue.Create(atkSpeedUp, true));
    
                // Totals grow with each step; for example, AtkUp 20 and then 30 give 50.
                m_AtkUp      += config.AtkUp;
                m_AtkSpeedUp += config.AtkSpeedUp;

                const int buffId = 2119;

                // The buff is added only on the first revival; later revivals update the same
                // buff.
                if (Step == 2)
                {
                    BuffHelper.Instance.AddBuff(buffId, Boss, Boss, 0);
                }

                var buff = Boss.BuffComponent?.GetBuff(buffId);
                if (buff != null)
                {
                    // The buff holds totals in raw config units, not divided by 100.
                    buff.Value         = m_AtkUp;
                    buff.DamagePercent = m_AtkSpeedUp;
                }
    
                // Unlike the max HP total, the boss's own Hp attribute is set to this step's value
                // alone.
                Boss.UnitData.BattleData.SetSpecialAttr(MyPropType.Hp, (Fix64) config.Hp, false);
    
                UnitLifeComponent unitLife = Boss.LifeComponent;
                // Refills after the new Hp attribute is set, so the boss revives at its new full
                // HP.
                unitLife.FillHp();
                BattleField.RefreshTeamHp(Boss.TeamData);
            }
        }

        private ADailyBossConfig GetBossConfig()
        {
            ADailyBossConfig result = DailyBossConfigCategory.Instance.GetConfig(Step);
            return result;
        }

        private int GetMaxStep()
        {
            return DailyBossConfigCategory.Instance.GetMaxStep();
        }

        public override int GetFirstEnemy()
        {
            return BattleInfo.Other.QueryInt("BossID", 0);
        }
    }
}
