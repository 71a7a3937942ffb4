/*
 * Runs a single-boss battle with a theme bonus. FillData stores the boss and theme ids into
 * BattleInfo.Other. Entering the battle reads the theme config and applies a damage bonus, either
 * to listed heroes or to listed unit races, then sets a 90 battle time and logs both ids. OnLoad
 * starts a coroutine that creates the boss with fixed HP, places it and hooks its death, then
 * preloads and refreshes the load state. Each time the boss would die, OnBossDying refills its HP.
 * RefreshUnitCache reapplies the hero bonus whenever a hero's cache is rebuilt.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class KuroshioBattleField : BaseBattleField
    {
        public override BattleType BattleType => BattleType.Kuroshio;
        public override ETModel.TeamType TeamType => (ETModel.TeamType)(int)ETModel.TeamType.Hero;
        public override bool AlwaysWin => true;
        public override bool BeforeBattleResult => true;
        public override bool PreJumpBeforeFight => true;

        public int ThemeId;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            Boss = null;
        }

        protected override void OnEnterBattle()
        {
            // The theme is read from BattleInfo.Other, where FillData writes it, rather than from
            // saved fields of this class.
            ThemeId = BattleInfo.Other.QueryInt("Theme");
            KuroshioAdditionConfig addition = KuroshioAdditionConfigCategory.Instance.Get(ThemeId);
            if (addition != null)
            {
                UnitRace race;
                // Type 0 buffs specific heroes by UnitId. Type 1 buffs every player unit of each
                // race listed in AddArray, and other types apply nothing.
                switch (addition.Type)
                {
                    case 0:
                        List<TeamData> teamDatas = GetCampTeams(BattleCamp.Player);
                        if (teamDatas != null)
                        {
                            for (int i = 0; i < teamDatas.Count; i++)
                            {
                                TeamData teamData = teamDatas[i];
                                if (teamData != null)
                                {
                                    List<UnitData> unitDatas = teamData.GetUnitDatas();
                                    if (unitDatas != null)
                                    {
                                        for (int j = 0; j < unitDatas.Count; j++)
                                        {
                                            if (unitDatas[j].IsHero && ListHelper.Contains(addition.AddArray, unitDatas[j].UnitId))
                                            {
                                                ETModel.SingleComponent<GlobalAttrHelper>.Instance.Invoke(unitDatas[j].BattleData, nameof(UnitAttr.Damage), addition.BuffValue, AttrGroupType.ThemeBattleKuroshio);
                                                // This break leaves the unit loop, so at most one
                                                // matching hero per team is buffed here.
                                                // RefreshUnitCache covers heroes whose cache is
                                                // rebuilt later.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case 1:
                        for (int i = 0; i < addition.AddArray.Length; i++)
                        {
                            int raceId = addition.AddArray[i];
                            race = (UnitRace)raceId;
                            RefreshCampAttr(BattleCamp.Player, $"{race}Damage", addition.BuffValue, AttrGroupType.ThemeBattleKuroshio);
                        }
                        break;
                }
            }

            // Unlike the field's logging, this is set before the base entry runs.
            BattleTime = 90;
            FillLogDb.SetInt("theme", ThemeId);
            FillLogDb.SetInt("boss", BattleInfo.Other.QueryInt("BossID"));
            base.OnEnterBattle();
        }

        public override void FillData(DData data)
        {
            // Only the two ids are read; base.FillData is not called.
            BattleInfo.Other.SetInt("BossID", data.QueryInt("boss"));
            BattleInfo.Other.SetInt("Theme", data.QueryInt("theme"));
        }

        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        private async ETVoid LoadLevel()
        {
            try
            {
                // A missing theme or boss config makes the lines below throw, and the catch logs
                // the exception.
                KuroshioAdditionConfig addition = KuroshioAdditionConfigCategory.Instance.Get(ThemeId);
                SetEnemyMaxHp(31200000L);
                int level = addition.BossLevel;
                UnitConfig unitConfig = UnitConfigCategory.Instance.Get(BattleInfo.Other.QueryInt("BossID"));
                UnitData unitData = BattleUnit.CreateEnemyUnitData(unitConfig.Id, level);
                unitData.BattleData.SetSpecialAttr(nameof(UnitAttr.Hp), (Fix64)GetEnemyMaxHp(), false);
                // Half of the map's maximum row count for the boss's site is used as its spawn
                // row.
                int col = ETModel.SingleComponent<MapComponent>.Instance.GetMaxRow(unitData.Site);
                int row = col / 2;
                Boss = BattleUnit.LoadEnemy(row, unitData, LevelBirthDirect.None);
                DamageUnit = Boss.Id;
                if (unitData.IsCanMoveUnit)
                {
                    Fix3 position = Boss.Position;
                    // A close-range boss is placed from the left map limit plus its attack area,
                    // less its body width, plus 2. Any other boss stands one castle width plus its
                    // attack area to the right of the castle.
                    if (Boss.RefData.IsClose)
                    {
                        Fix64 mapLeft = Boss.GetMapLimit(true, true);
                        position.x = mapLeft + Boss.UnitData.AtkArea - Boss.FullBodyWidth + 2;
                    }
                    else
                    {
                        Fix64 xOffset = BattleUnit.Castle.FullBodyWidth;
                        xOffset += Boss.UnitData.AtkArea;
                        position.x = BattleUnit.Castle.Position.x + xOffset;
                    }
                    Boss.Position = position;
                    Boss.RefreshPos();
                }

                // Subscribed before the preload await, so a death during preload is still handled.
                Boss.OnDying += OnBossDying;
                MsgManager.Publish("MonsterAppear", unitConfig.Id, level);
                if (!await BattleInfo.PreloadBattle())
                {
                    return;
                }
                RefreshLoadState();
                MsgManager.Publish("AfterLoadBoss", Boss.Id);
            }
            catch (Exception ee)
            {
                Log.Error(ee);
            }
        }

        /// <summary>
        /// Resets the cost counter and refills the boss to the same fixed maximum that LoadLevel
        /// uses, then refreshes the team HP display. The boss is therefore never removed by damage.
        /// </summary>
        private void OnBossDying()
        {
            SetEnemyMaxHp(31200000L);
            SetEnemyCostHp(FixHelper.IntZero);
            Boss.UnitData.BattleData.SetSpecialAttr(nameof(UnitAttr.Hp), (Fix64)(int)GetEnemyMaxHp(), false);
            var life = Boss.LifeComponent;
            life.FillHp();
            BattleField.RefreshTeamHp(Boss.TeamData);
        }

        /// <summary>
        /// Only heroes are handled. For type 0 themes the damage bonus is applied again to a hero
        /// whose UnitId is listed, and at most once per call.
        /// </summary>
        public override void RefreshUnitCache(SubUnit unit)
        {
            base.RefreshUnitCache(unit);
            if (unit?.UnitData == null || !unit.UnitData.IsHero)
            {
                return;
            }
            KuroshioAdditionConfig addition = KuroshioAdditionConfigCategory.Instance.Get(ThemeId);
            if (addition != null && addition.Type == 0)
            {
                for (int i = 0; i < addition.AddArray.Length; i++)
                {
                    int id = addition.AddArray[i];
                    if (unit.UnitId == id)
                    {
                        ETModel.SingleComponent<GlobalAttrHelper>.Instance.Invoke(unit.BattleData, nameof(UnitAttr.Damage), addition.BuffValue, AttrGroupType.ThemeBattleKuroshio);
                        break;
                    }
                }
            }
        }

        public override DData ExportQuickData(bool isFull = true)
        {
            DData data = base.ExportQuickData(isFull);
            // The theme id is added only to full exports.
            if (isFull)
            {
                data.SetInt("theme", ThemeId);
            }
            return data;
        }
    }
}
