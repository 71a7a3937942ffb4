/*
 * Runs a boss fight whose total HP can exceed an int. The pool is BossHp capped by the difficulty
 * config's Hp, and it is fed to the boss unit in segments of at most int.MaxValue. m_TotalHp keeps
 * the full pool and m_RemainHp the part not yet loaded. PopStepHp moves HP from the pool into a
 * segment, and NextStepHp refills the boss with the next one. OnBossDamaged swaps segments once
 * current HP falls to StepSafeHp or below, while OnBossDying and TryRefillOnForceDead swap when
 * the boss dies outright. GetShowHp reports pool plus current HP, so the displayed total stays
 * continuous.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class LegionBossBattleField : BaseBattleField
    {
        /// <summary>
        /// Boss HP delivered by FillData; LoadLevel caps it, and it is logged on entry.
        /// </summary>
        public long BossHp;
        const long MaxStepHp = int.MaxValue;
        /// <summary>
        /// Once a hit leaves the boss at or below 100,000,000 HP, that remainder goes back to the
        /// pool and a fresh segment is loaded. This margin lets a hit of up to that size land
        /// without killing the boss mid-pool.
        /// </summary>
        const int StepSafeHp = 100000000;
        long m_RemainHp;
        long m_TotalHp;
        public override BattleType BattleType => BattleType.LegionBoss;

        public override TeamType TeamType => TeamType.Boss;

        public override bool AlwaysWin => true;

        public override bool CloseTacticsSet => true;

        public override bool ExitJump => true;

        public override bool BeforeBattleResult => true;

        public override bool PreJumpBeforeFight => true;

        public override bool CantExit => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            Boss = null;
            m_RemainHp = 0;
            m_TotalHp = 0;
        }

        protected override void OnEnterBattle()
        {
            var donateBuff = BattleInfo.Other.QueryInt("DonateBuff");
            if (donateBuff > 0)
            {
                // A positive donate buff raises player-camp Damage by that amount; zero or less
                // adds nothing.
                RefreshCampAttr(BattleCamp.Player, "Damage", donateBuff, 25);
            }
            BattleTime = 90;
            FillLogDb.SetInt("difficulty", BattleInfo.Other.QueryInt("Difficulty"));
            FillLogDb.SetInt("donatebuff", BattleInfo.Other.QueryInt("DonateBuff"));
            FillLogDb.SetLong("bosshp", BossHp);
            base.OnEnterBattle();
        }

        public override void FillData(DData data)
        {
            BattleInfo.Other.SetInt("Difficulty", data.QueryInt("difficulty"));
            BattleInfo.Other.SetInt("DonateBuff", data.QueryInt("donatebuff"));
            BossHp = data.QueryLong("bosshp");
        }

        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        async ETVoid LoadLevel()
        {
            try
            {
                var difficultyConfig = LegionBossConfigCategory.Instance.GetConfig(BattleInfo.Other.QueryInt("Difficulty"));
                // Example: BossHp 5,000,000,000 with a larger config Hp gives a 5,000,000,000
                // pool. The first PopStepHp below loads 2,147,483,647 and leaves 2,852,516,353 in
                // m_RemainHp.
                SetEnemyMaxHp(Math.Min(BossHp, difficultyConfig.Hp));
                m_TotalHp = GetEnemyMaxHp();
                m_RemainHp = m_TotalHp;
                var difficulty = difficultyConfig.Level;
                var config = UnitConfigCategory.Instance.Get(difficultyConfig.BossId);
                var bossData = BattleUnit.CreateEnemyUnitData(config.Id, difficulty);
                bossData.BattleData.SetSpecialAttr("Hp", PopStepHp());
                var row = SingleComponent<MapComponent>.Instance.GetMaxRow(bossData.Site);
                var column = row / 2;
                Boss = BattleUnit.LoadEnemy(column, bossData, LevelBirthDirect.None, 0.Fix64());
                DamageUnit = Boss.Id;
                // Neither handler acts once m_RemainHp reaches 0, so the final segment is not
                // refilled.
                Boss.OnDamageAction += OnBossDamaged;
                Boss.OnDying += OnBossDying;

                if (bossData.IsCanMoveUnit)
                {
                    var pos = Boss.Position;
                    if (Boss.RefData.IsClose)
                    {
                        var battlePointFront = Boss.GetMapLimit();
                        pos.x = battlePointFront + Boss.UnitData.AtkArea - Boss.FullBodyWidth + 2;
                    }
                    else
                    {
                        pos.x = BattleUnit.Castle.Position.x + BattleUnit.Castle.FullBodyWidth + Boss.UnitData.AtkArea;
                    }
                    Boss.Position = pos;
                    Boss.RefreshPos();
                }

                MsgManager.Publish("MonsterAppear", config.Id, difficulty);
                var loadState = await BattleInfo.PreloadBattle(false);
                if (!loadState)
                {
                    return;
                }

                RefreshLoadState();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Takes up to int.MaxValue from the pool. The cast is lossless because of that cap, and an
        /// empty pool yields 0 without changing anything.
        /// </summary>
        int PopStepHp()
        {
            var popHp = Math.Min(m_RemainHp, MaxStepHp);
            if (popHp <= 0)
            {
                return 0;
            }
            m_RemainHp -= popHp;
            return (int)popHp;
        }

        /// <summary>
        /// Adds backHp, the HP still on the boss, to the pool first so it is not lost, then loads
        /// the next segment and refills the boss. It returns false, leaving the boss untouched,
        /// when the pool was already empty or nothing could be popped. Example: with a pool of
        /// 2,852,516,353 and the boss at 90,000,000, the pool becomes 2,942,516,353, the boss is
        /// set to 2,147,483,647 and 795,032,706 remain, so the shown total stays 2,942,516,353.
        /// </summary>
        bool NextStepHp(int backHp)
        {
            if (m_RemainHp <= 0)
            {
                return false;
            }
            if (backHp > 0)
            {
                m_RemainHp += backHp;
            }
            var hp = PopStepHp();
            if (hp <= 0)
            {
                return false;
            }
            Boss.UnitData.BattleData.SetSpecialAttr("Hp", hp);
            Boss.LifeComponent.FillHp();
            RefreshTeamHp(Boss.TeamData);
            return true;
        }

        void OnBossDamaged(SubUnit unit)
        {
            if (m_RemainHp <= 0)
            {
                return;
            }
            if (Boss?.LifeComponent is not { } life)
            {
                return;
            }
            var hp = life.CurHp;
            // 停留在安全线之上，正常的濒死窗口
            if (hp > StepSafeHp)
            {
                return;
            }
            NextStepHp(hp);
        }

        void OnBossDying()
        {
            if (m_RemainHp <= 0)
            {
                return;
            }
            // 战胜利阶段(ResultReport)不再换段，多余伤害直接丢
            if (!InBattle)
            {
                return;
            }
            // Reached only when one hit took the boss from above the safe line to death. The boss
            // is refilled with no HP handed back, so that hit's excess damage is lost.
            Log.Error($"[军团BOSS]单次伤害打穿了换段安全线[{StepSafeHp}]，本次溢出伤害丢失，请检查数值");
            NextStepHp(0);
        }

        /// <summary>
        /// Refills only the boss, and only during battle; returns true when a new segment was
        /// loaded and false if the pool is empty.
        /// </summary>
        public override bool TryRefillOnForceDead(SubUnit unit)
        {
            if (Boss == null || unit != Boss)
            {
                return false;
            }
            if (!InBattle)
            {
                return false;
            }
            return NextStepHp(0);
        }

        /// <summary>
        /// For the boss, shows unloaded pool plus current unit HP against the full total; other
        /// units use the base values.
        /// </summary>
        public override (long, long) GetShowHp(SubUnit unit)
        {
            if (Boss == null || unit != Boss)
            {
                return base.GetShowHp(unit);
            }
            return (m_RemainHp + unit.Hp, m_TotalHp);
        }
    }
}
