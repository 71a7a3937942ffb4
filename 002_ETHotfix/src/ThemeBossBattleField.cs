/*
 * Runs a theme boss fight against a single boss that is revived with stronger stats at each step
 * until the theme's last step. OnConfig or FillData supplies the theme, day, boss id and VIP
 * values. OnEnterBattle applies race damage bonuses and the VIP damage bonus to the player camp
 * and logs these inputs. The async LoadLevel spawns the boss with step 1 HP and hooks OnBossDying,
 * which advances Step, drops a box and refills the boss with the next step's HP and attack buffs.
 * Step travels with full quick data and is reset by OnDisposed.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class ThemeBossBattleField : BaseBattleField
    {
        /// <summary>
        /// Current boss step, starting at 1; GetBossConfig reads the config row for this step.
        /// </summary>
        public int Step;
        /// <summary>
        /// Running totals of the raw AtkUp and AtkSpeedUp values of all steps reached so far; they
        /// are written into the buff added at step 2.
        /// </summary>
        Fix64 m_AtkUp;
        Fix64 m_AtkSpeedUp;
        public int ThemeId;
        public int ThemeDay;
        public int BossId;
        
        public bool IsVip;
        public Fix64 VipBossDamage;

        public override BattleType BattleType
        {
            get { return BattleType.ThemeBoss; }
        }

        public override TeamType TeamType
        {
            get { return TeamType.Normal; }
        }
        public override bool AlwaysWin
        {
            get { return true; }
        }
        public override bool BeforeBattleResult
        {
            get { return true; }
        }

        public override bool PreJumpBeforeFight { get { return true; } }
        
        public override bool IsBossDamage
        {
            get { return true; }
        }
        
        public override bool CloseTacticsSet
        {
            get { return true; }
        }

        public override bool CantExit
        {
            get { return true; }
        }

        protected override void OnAwake()
        {
            base.OnAwake();
        }
        
        protected override void OnDisposed()
        {
            base.OnDisposed();
            // Resets to the same starting state that LoadLevel uses, so a reused field starts
            // again at step 1 with no accumulated attack totals.
            this.Step = 1;
            this.Boss = null;
            this.m_AtkUp = Fix64.zero;
            this.m_AtkSpeedUp = Fix64.zero;
        }

        protected override void OnEnterBattle()
        {
            // BattleTime and the player bonuses are set before base.OnEnterBattle runs.
            this.BattleTime = 90;
            this.RefreshWeaks();
            
            
            FillLogDb.SetInt("tId", ThemeId);
            FillLogDb.SetInt("tday", ThemeDay);
            FillLogDb.SetInt("boss", BossId);
            FillLogDb.SetBoolean("tVip", IsVip);
            FillLogDb.SetFix64("tDam", VipBossDamage);

            base.OnEnterBattle();
        }

        private void RefreshWeaks()
        {
            var config = ThemeBossWeakConfigCategory.Instance.GetConfig(this.ThemeId, this.ThemeDay);
            var raceArray = config?.AddArray;
            if (null != raceArray)
            {
                for (int i = 0; i < raceArray.Length; i++)
                {
                    var race = raceArray[i];
                    // Each listed race gets 100 plus BuffValue as its final damage bonus in the
                    // ThemeBoss attribute group; BuffValue 20 gives 120.
                    RefreshCampAttr(BattleCamp.Player, (UnitRace)race + "FinalDamagePlus", Fix64.hundred + config.BuffValue, (long)RefreshAttrType.ThemeBoss);
                }
            }

            if (IsVip)
            {
                // VIP players additionally get VipBossDamage as a Damage attribute in the same
                // group.
                RefreshCampAttr(BattleCamp.Player, nameof(Charater.Damage), this.VipBossDamage, (long)RefreshAttrType.ThemeBoss);
            }
        }

        public override void FillData(DData data)
        {
            this.ThemeId = data.QueryInt("tId");
            this.ThemeDay = data.QueryInt("tDay");
            this.BossId = data.QueryInt("boss");
            this.IsVip = data.QueryBoolean("tVip");
            this.VipBossDamage = data.QueryFix64("tDam");
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // Expects five entries in this order: theme id, day, boss id, VIP flag, VIP
                // damage. An entry of the wrong type makes its cast throw.
                var param = (object[]) args;
                this.ThemeId = (int) param[0];
                this.ThemeDay = (int) param[1];
                this.BossId = (int) param[2];
                this.IsVip = (bool) param[3];
                this.VipBossDamage = (Fix64) param[4];
            }
        }

        public override DData ExportQuickData(bool isFull = true)
        {
            var data = base.ExportQuickData(isFull);
            if (isFull)
            {
                // Step is exported only in full data; CopyBattleResult reads it back from the same
                // key.
                data.SetInt("step", this.Step);
            }

            return data;
        }

        public override void CopyBattleResult(DData db)
        {
            base.CopyBattleResult(db);
            this.Step = db.QueryInt("step");
        }

        protected override void OnLoad()
        {
            this.LoadLevel().Coroutine();
        }

        private async ETVoid LoadLevel()
        {
            try
            {
                this.Step = 1;
                ADailyBossConfig bossConfig = this.GetBossConfig();
                this.SetEnemyMaxHp(bossConfig.Hp);
                var unit = UnitConfigCategory.Instance.Get(this.BossId);
                // The boss spawns at a fixed level of 120, whatever its config says.
                int enemyLv = 120;
                var unitData = BattleUnit.CreateEnemyUnitData(unit.Id, enemyLv);
                // The boss HP is replaced by the step 1 config HP, converted through an int cast.
                unitData.BattleData.SetSpecialAttr(nameof(unitData.Hp), (Fix64)(int)this.GetEnemyMaxHp());
                int maxRow = SingleComponent<MapComponent>.Instance.GetMaxRow(unitData.Site);
                int center = maxRow / 2;
                
                this.Boss = this.BattleUnit.LoadEnemy(center, unitData);
                // Damage is tracked against this boss.
                this.DamageUnit = this.Boss.Id;
                //设置出生位置
                if (unitData.IsCanMoveUnit)
                {
                    var position = this.Boss.Position;
                    // Close-range bosses stand at the left map limit plus their attack area, minus
                    // their body width, plus 2. Other bosses stand at the castle's x plus the
                    // castle's body width plus the boss's attack area.
                    if (this.Boss.RefData.IsClose)
                    {
                        Fix64 leftX = this.Boss.GetMapLimit(true);
                        position.x = leftX + this.Boss.UnitData.AtkArea - this.Boss.FullBodyWidth + 2;
                    }
                    else
                    {
                        Fix64 X = this.BattleUnit.Castle.FullBodyWidth;
                        X += this.Boss.UnitData.AtkArea;
                        position.x = this.BattleUnit.Castle.Position.x + X;
                    }

                    this.Boss.Position = position;
                    this.Boss.RefreshPos();
                }
                
                // Registered before the preload, so every death of this unit goes through the step
                // logic.
                this.Boss.OnDying += this.OnBossDying;
                MsgManager.Publish("MonsterAppear", unit.Id, enemyLv); //按怪物配置等级显示

                // Preloads without movement; a failed preload skips RefreshLoadState.
                bool isSuc = await this.BattleInfo.PreloadBattle(false);
                if (!isSuc)
                {
                    return;
                }

                this.RefreshLoadState();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void OnBossDying()
        {
            var maxStep = this.GetMaxStep();
            // At the last step nothing changes and no box is dropped.
            if (this.Step >= maxStep)
            {
                return;
            }

            ++this.Step;
            this.BattleField.MsgManager.Publish("DailyBossCreateBox", this.Boss.CenterPos);
            // Always true here, since Step was below maxStep before the increment.
            if (this.Step <= maxStep)
            {
                ADailyBossConfig bossConfig = this.GetBossConfig();
                this.SetEnemyMaxHp(bossConfig.Hp);
                // Config values are percentages: an AtkUp of 25 becomes 0.25.
                Fix64 atkUp = bossConfig.AtkUp / Fix64.hundred;
                Fix64 atkSpeedUp = bossConfig.AtkSpeedUp / Fix64.hundred;
                //更新某个战斗属性百分比
                this.Boss.UnitAttr.Refresh(nameof(Charater.AtnPercent),PropertyValue.Create(atkUp, true));
                this.Boss.UnitAttr.Refresh(nameof(Charater.IntPercent), PropertyValue.Create(atkUp, true));
                this.Boss.UnitAttr.Refresh(nameof(Charater.AtkSpeed), PropertyValue.Create(atkSpeedUp, true)); //玩家属性同步怪物攻速配置
                
                // Totals accumulate the raw config values: AtkUp 10 at step 2 and 15 at step 3
                // give 25.
                this.m_AtkUp += bossConfig.AtkUp;
                this.m_AtkSpeedUp += bossConfig.AtkSpeedUp;
                int buffId = 2119;
                // The buff is added only on the first revival; later steps only update its values.
                if (this.Step == 2)
                {
                    SingleComponent<BuffHelper>.Instance.AddBuff(buffId, this.Boss, this.Boss);
                }

                BuffData buff = this.Boss.BuffComponent?.GetBuff(buffId);
                if (null != buff)
                {
                    buff.Value = this.m_AtkUp;
                    buff.DamagePercent = this.m_AtkSpeedUp;
                }

                // Sets the boss HP to this step's config HP, fills it and refreshes the team HP,
                // so the same unit continues as the next step.
                this.Boss.UnitData.BattleData.SetSpecialAttr(nameof(this.Boss.Hp), bossConfig.Hp);
                UnitLifeComponent unitLife = this.Boss.LifeComponent;
                unitLife.FillHp();
                this.BattleField.RefreshTeamHp(this.Boss.TeamData, 0, false);
            }
        }

        private ADailyBossConfig GetBossConfig()
        {
            return ThemeBossConfigCategory.Instance.GetConfig(this.ThemeId, this.Step);
        }

        private int GetMaxStep()
        {
            return ThemeBossConfigCategory.Instance.GetMaxStep(this.ThemeId);
        }

        /// <summary>
        /// Returns the configured boss id, not the id of a spawned unit.
        /// </summary>
        public override int GetFirstEnemy()
        {
            return this.BossId;
        }
    }
}
