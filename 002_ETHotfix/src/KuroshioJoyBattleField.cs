/*
 * Runs a timed fight against one boss that is never worn down. The boss starts at int.MaxValue / 2
 * HP (1,073,741,823), and OnBossDying refills it; AlwaysWin marks the battle as a win. FillData
 * copies the boss id and theme into BattleInfo.Other. OnEnterBattle reads the theme into ThemeId,
 * applies the theme's damage bonus to the player camp and logs both ids. LoadLevel, started from
 * OnLoad, spawns and places the boss. RefreshUnitCache reapplies the per-hero bonus whenever a
 * hero's cache is rebuilt, and full quick exports carry ThemeId.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class KuroshioJoyBattleField : BaseBattleField
    {
        /// <summary>
        /// Assigned from the "Theme" entry in OnEnterBattle; LoadLevel and RefreshUnitCache look up
        /// the theme config by this value.
        /// </summary>
        public int ThemeId;
        public override BattleType BattleType => BattleType.KuroshioJoy;

        public override TeamType TeamType => TeamType.Boss;

        public override bool AlwaysWin => true;

        public override bool BeforeBattleResult => true;

        public override bool PreJumpBeforeFight => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            // Clears the boss reference after the base cleanup has run.
            Boss = null;
        }

        protected override void OnEnterBattle()
        {
            ThemeId = BattleInfo.Other.QueryInt("Theme");

            var config = KuroshioAdditionConfigCategory.Instance.Get(ThemeId);
            // An unknown theme skips all bonuses, but the timer and the log entries below are
            // still set.
            if (config != null)
            {
                switch (config.Type)
                {
                    // Type 0: AddArray lists hero unit ids. In each player team, the first hero
                    // whose UnitId is listed gets BuffValue as Damage, and the break means at most
                    // one hero per team is boosted here.
                    case 0:
                        {
                            var teams = GetCampTeams(BattleCamp.Player);
                            if (teams != null)
                            {
                                for (int i = 0; i < teams.Count; i++)
                                {
                                    var team = teams[i];
                                    if (team != null)
                                    {
                                        var unitDatas = team.GetUnitDatas();
                                        if (unitDatas != null)
                                        {
                                            for (int j = 0; j < unitDatas.Count; j++)
                                            {
                                                if (unitDatas[j].IsHero && ListHelper.Contains(config.AddArray, unitDatas[j].UnitId))
                                                {
                                                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(unitDatas[j].BattleData, "Damage", config.BuffValue, 17);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // Type 1: each AddArray entry is cast to UnitRace, and its enum name is joined
                    // with "Damage" to form the attribute refreshed across the whole player camp.
                    // A value with no enum name formats as its digits.
                    case 1:
                        {
                            for (int i = 0; i < config.AddArray.Length; i++)
                            {
                                var unitId = config.AddArray[i];
                                RefreshCampAttr(BattleCamp.Player, $"{(UnitRace)unitId}Damage", config.BuffValue, 17);
                            }
                            break;
                        }
                }
            }
            // Set before base.OnEnterBattle runs.
            BattleTime = 90;
            FillLogDb.SetInt("theme", ThemeId);
            FillLogDb.SetInt("boss", BattleInfo.Other.QueryInt("BossID"));
            base.OnEnterBattle();
        }

        /// <summary>
        /// Stores the incoming "boss" and "theme" values under the "BossID" and "Theme" keys that
        /// OnEnterBattle and LoadLevel query.
        /// </summary>
        public override void FillData(DData data)
        {
            BattleInfo.Other.SetInt("BossID", data.QueryInt("boss"));
            BattleInfo.Other.SetInt("Theme", data.QueryInt("theme"));
        }

        protected override void OnLoad()
        {
            // Fire-and-forget; LoadLevel catches and logs its own exceptions, so a failure leaves
            // the load state unrefreshed instead of throwing here.
            LoadLevel().Coroutine();
        }

        async ETVoid LoadLevel()
        {
            try
            {
                var addition = KuroshioAdditionConfigCategory.Instance.Get(ThemeId);
                // Enemy max HP becomes int.MaxValue / 2 = 1,073,741,823, and the boss gets the
                // same value as its Hp attribute below.
                SetEnemyMaxHp(int.MaxValue / 2);
                var difficulty = addition.BossLevel;
                var config = UnitConfigCategory.Instance.Get(BattleInfo.Other.QueryInt("BossID"));
                var bossData = BattleUnit.CreateEnemyUnitData(config.Id, difficulty);
                bossData.BattleData.SetSpecialAttr("Hp", GetEnemyMaxHp());
                // The boss spawns in the middle row of its site; for example, a max row of 5 gives
                // column 2 by integer division.
                var row = SingleComponent<MapComponent>.Instance.GetMaxRow(bossData.Site);
                var column = row / 2;
                Boss = BattleUnit.LoadEnemy(column, bossData, LevelBirthDirect.None, 0.Fix64());
                DamageUnit = Boss.Id;
                // A movable boss is shifted on x. A close-range boss goes to its map limit plus
                // attack area, minus body width, plus 2; any other boss sits past the castle's
                // front edge by its own attack area.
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

                // Hooked so the boss is refilled rather than left dead when its HP runs out.
                Boss.OnDying += OnBossDying;
                MsgManager.Publish("MonsterAppear", config.Id, difficulty);
                var loadState = await BattleInfo.PreloadBattle(false);
                // On a failed preload the load state is not refreshed and AfterLoadBoss is not
                // published.
                if (!loadState)
                {
                    return;
                }

                RefreshLoadState();
                BattleField.MsgManager.Publish("AfterLoadBoss", Boss.Id);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Resets enemy max HP to 1,073,741,823 and cost HP to 0. It then rewrites the boss's Hp
        /// attribute to match, fills its life back up and refreshes the team HP display; the cast
        /// to int is lossless because the value is below int.MaxValue.
        /// </summary>
        void OnBossDying()
        {
            SetEnemyMaxHp(int.MaxValue / 2);
            SetEnemyCostHp(0);
            Boss.UnitData.BattleData.SetSpecialAttr("Hp", (int)GetEnemyMaxHp());
            var life = Boss.LifeComponent;
            life.FillHp();
            BattleField.RefreshTeamHp(Boss.TeamData);
        }

        public override void RefreshUnitCache(SubUnit unit)
        {
            base.RefreshUnitCache(unit);
            // Null units, units without data and non-heroes get only the base refresh.
            if (unit?.UnitData == null || !unit.UnitData.IsHero)
            {
                return;
            }
            var config = KuroshioAdditionConfigCategory.Instance.Get(ThemeId);
            // Only type-0 themes are per hero. Returning after the first matching id keeps a
            // duplicate in AddArray from applying the bonus twice to one unit.
            if (config != null && config.Type == 0)
            {
                for (int i = 0; i < config.AddArray.Length; i++)
                {
                    var unitId = config.AddArray[i];
                    if (unit.UnitId == unitId)
                    {
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(unit.BattleData, "Damage", config.BuffValue, 17);
                        return;
                    }
                }
            }
        }

        public override DData ExportQuickData(bool isFull = true)
        {
            var cache = base.ExportQuickData(isFull);
            // Partial exports leave out the theme.
            if (isFull)
            {
                cache.SetInt("theme", ThemeId);
            }
            return cache;
        }
    }
}
