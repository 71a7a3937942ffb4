/*
 * Runs a boss relay fight against one boss whose id, level, theme and step move between FillData,
 * BattleInfo.Other, the fill log and ExportQuickData. OnEnterBattle reads the four values from
 * BattleInfo.Other, sets a battle time of 50 and logs them. OnLoad then starts LoadLevel as a
 * coroutine, which spawns the boss with a fixed enemy max HP, places it and preloads the battle.
 * Each time the boss is dying, OnBossDying refills it. For the enemy camp, the team data always
 * reports a BossRelayMonster team.
 */
using System;
using ETModel;

namespace ETHotfix;

public class BossRelayBattleField : BaseBattleField
{
    public int BossId;
    public int BossLevel;
    public int ThemeId;
    public int ThemeStep;
    public override BattleType BattleType => BattleType.BossRelay;
    public override bool AlwaysWin => true;
    public override bool BeforeBattleResult => true;
    public override bool PreJumpBeforeFight => true;
    public override bool IsBossDamage => true;
    public override bool AutoPlayerTeam => false;
    public override bool EnableCustomContinue => true;
    public override bool IsIndependentContinue => true;
    public override bool IsMultiTeamDamage => true;
    public override bool CloseTacticsSet => true;
    public override bool IsMoveEnter => true;
    public override bool IsCastleMove => true;

    protected override void OnDisposed()
    {
        base.OnDisposed();
        Boss = null;
    }

    protected override void OnConfig(object args)
    {
        if (args != null)
        {
            // The array is read by position: index 0 is the theme, 1 the step, 2 the boss id and 3
            // the boss level, so callers must pass them in that order, which is not the field
            // order.
            var data = args as int[];
            ThemeId = data[0];
            ThemeStep = data[1];
            BossId = data[2];
            BossLevel = data[3];
        }
    }

    protected override void OnEnterBattle()
    {
        // Missing keys fall back to 0; these are the Other keys that FillData writes from the
        // boss, level, theme and step entries of saved data.
        BossId = BattleInfo.Other.QueryInt("BossID", 0);
        BossLevel = BattleInfo.Other.QueryInt("BossLevel", 0);
        ThemeId = BattleInfo.Other.QueryInt("Theme", 0);
        ThemeStep = BattleInfo.Other.QueryInt("Step", 0);

        BattleTime = 50;

        // The log uses the same short keys that ExportQuickData writes and FillData reads.
        FillLogDb.SetInt("level", BossLevel);
        FillLogDb.SetInt("boss", BossId);
        FillLogDb.SetInt("theme", ThemeId);
        FillLogDb.SetInt("step", ThemeStep);
        base.OnEnterBattle();
    }

    protected override void BeforeReadyBattle()
    {
        base.BeforeReadyBattle();
    }

    public override void FillData(DData data)
    {
        // Copies the short keys produced by ExportQuickData into BattleInfo.Other, where
        // OnEnterBattle picks them up, so export and fill round-trip the four values.
        BattleInfo.Other.SetInt("BossID", data.QueryInt("boss"));
        BattleInfo.Other.SetInt("BossLevel", data.QueryInt("level"));
        BattleInfo.Other.SetInt("Theme", data.QueryInt("theme"));
        BattleInfo.Other.SetInt("Step", data.QueryInt("step"));
    }

    protected override void OnLoad()
    {
        LoadLevel().Coroutine();
    }

    private async ETVoid LoadLevel()
    {
        try
        {
            // The enemy max HP is set before the unit data is built, so that the Hp special
            // attribute below can copy it through GetEnemyMaxHp.
            SetEnemyMaxHp(31200000);
            var level = BossLevel;
            var config = UnitConfigCategory.Instance.Get(BossId);
            var unitData = BattleUnit.CreateEnemyUnitData(config.Id, level);
            unitData.BattleData.SetSpecialAttr("Hp", (Fix64)GetEnemyMaxHp());

            var row = SingleComponent<MapComponent>.Instance.GetMaxRow(unitData.Site);
            // Integer division puts the boss on the middle row: 5 rows give index 2, and 4 rows
            // also give 2.
            var halfRowIndex = row / 2;
            var letDirect = LevelBirthDirect.None;
            Boss = BattleUnit.LoadEnemy(
                halfRowIndex,
                unitData,
                letDirect
            );

            DamageUnit = Boss.Id;

            if (unitData.IsCanMoveUnit)
            {
                var basePos = Boss.Position;
                // A close boss is placed relative to the map limit, e.g. lineX 10, AtkArea 3 and
                // FullBodyWidth 4 give x = 10 + 3 - 4 + 2 = 11; any other boss stands at the
                // castle's x plus the castle width plus its own attack area.
                if (Boss.RefData.IsClose)
                {
                    var lineX = Boss.GetMapLimit(extraWidth: true);
                    basePos.x = lineX + Boss.UnitData.AtkArea - Boss.FullBodyWidth + 2;
                }
                else
                {
                    Fix64 fix64 = BattleUnit.Castle.FullBodyWidth;
                    fix64 += Boss.UnitData.AtkArea;
                    basePos.x = BattleUnit.Castle.Position.x + fix64;
                }

                Boss.Position = basePos;
                Boss.RefreshPos();
            }

            // From here on, every OnDying of this boss runs OnBossDying.
            Boss.OnDying += OnBossDying;
            MsgManager.Publish("MonsterAppear", config.Id, level);


            // If preloading reports failure, the method returns before RefreshLoadState and before
            // the second MonsterAppear message.
            var result = await BattleInfo.PreloadBattle();
            if (!result)
            {
                return;
            }

            RefreshLoadState();
            MsgManager.Publish("MonsterAppear", config.Id, level);
        }
        catch (Exception ex)
        {
            // OnLoad starts this method with Coroutine() and does not await it, so errors are only
            // logged here.
            Log.Error(ex);
        }
    }

    private void OnBossDying()
    {
        // Resets max HP to the same value used at load and the cost to 0, writes that into the Hp
        // attribute and refills the life component, so the boss is back at full HP; RefreshTeamHp
        // then updates the boss team's HP.
        SetEnemyMaxHp(31200000);
        SetEnemyCostHp(0);
        Boss.UnitData.BattleData.SetSpecialAttr("Hp", (Fix64)GetEnemyMaxHp());

        var lifeComponent = Boss.LifeComponent;
        lifeComponent.FillHp();
        BattleField.RefreshTeamHp(Boss.TeamData, 0, false);
    }

    public override DData ExportQuickData(bool isFull = true)
    {
        // Only full exports add the four boss values, under the same keys FillData reads.
        var data = base.ExportQuickData(isFull);
        if (isFull)
        {
            data.SetInt("level", BossLevel);
            data.SetInt("boss", BossId);
            data.SetInt("theme", ThemeId);
            data.SetInt("step", ThemeStep);
        }

        return data;
    }

    public override DData GetTeamDb(BattleCamp battleCamp, int wave = 1)
    {
        // The enemy camp gets a team entry whose TeamType is BossRelayMonster; other camps use the
        // base result.
        if (battleCamp == BattleCamp.Enemy)
        {
            return new("team", new DData("TeamType", TeamType.BossRelayMonster));
        }

        return base.GetTeamDb(battleCamp, wave);
    }

    public override DData GetFullTeamDb(BattleCamp battleCamp, int wave = 1)
    {
        if (battleCamp == BattleCamp.Enemy)
        {
            // The full form wraps that same team entry in one more "team" layer.
            var t = new DData("team", new DData("TeamType", TeamType.BossRelayMonster));
            return new DData("team", t);
        }

        return base.GetFullTeamDb(battleCamp, wave);
    }
}
