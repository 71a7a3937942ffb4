/*
 * Runs a boss rise fight against one boss, with a bitmask of burdens that changes the camps before
 * the fight. BossID, BossLevel and BurdensBit reach BattleInfo.Other through FillData.
 * OnEnterBattle reads and logs them and sets a battle time of 90, and ExportQuickData writes them
 * back. BeforeReadyBattle applies each selected burden to the player or enemy camp. OnLoad starts
 * LoadLevel, which spawns and places the boss with a fixed enemy max HP and preloads with the move
 * flag off. OnBossDying refills the boss each time it is dying.
 */
using ETModel;

namespace ETHotfix;

public class BossRiseBattleField : BaseBattleField
{
    public int BossId;
    public int BossLevel;
    public int BurdensBit;

    public override BattleType BattleType => BattleType.BossRise;
    public override TeamType TeamType => TeamType.BossRise;

    public override bool AlwaysWin => true;
    public override bool BeforeBattleResult => true;
    public override bool PreJumpBeforeFight => true;
    public override bool IsBossDamage => true;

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
        // These are the Other keys written by FillData; QueryInt is called here without an
        // explicit default.
        BossId = BattleInfo.Other.QueryInt("BossID");
        BossLevel = BattleInfo.Other.QueryInt("BossLevel");
        BurdensBit = BattleInfo.Other.QueryInt("BurdensBit");
        BattleTime = 90;
        FillLogDb.SetInt("level", BossLevel);
        FillLogDb.SetInt("boss", BossId);
        FillLogDb.SetInt("burdensBit", BurdensBit);
        base.OnEnterBattle();
    }

    protected override void BeforeReadyBattle()
    {
        base.BeforeReadyBattle();

        // Burden configs are looked up by ids 1 through the count of configs, so their ids are
        // expected to run contiguously from 1.
        for (var i = 0; i < BossRiseBattleBurdenConfigCategory.Instance.Values.Count; i++)
        {
            var config = BossRiseBattleBurdenConfigCategory.Instance.Get(i + 1);
            // Burdens whose id is not set in BurdensBit, as tested by BitsHelper.CheckBit, are
            // skipped.
            if (!BitsHelper.CheckBit(BurdensBit, config.Id))
            {
                continue;
            }

            var type = config.Type;
            switch (type)
            {
                // Type 1 changes a player camp attribute by the config key and value, and type 3
                // does the same for the enemy camp. Type 2 clears the player teams' groups and
                // sets NoRaceBonus. Any other type does nothing.
                case 1:
                    RefreshCampAttr(BattleCamp.Player, config.Key, (Fix64)config.Value, 37L);
                    break;
                case 2:
                    var teams = GetCampTeams(BattleCamp.Player);
                    if (teams != null)
                    {
                        foreach (var team in teams)
                        {
                            // Null entries in the team list are passed over by the
                            // null-conditional call.
                            team?.BattleData.Groups.Clear(23L);
                        }
                    }

                    // The flag is set even when the player camp has no teams.
                    BattleInfo.Other.Set("NoRaceBonus", true);

                    break;
                case 3:
                    RefreshCampAttr(BattleCamp.Enemy, config.Key, (Fix64)config.Value, 37L);
                    break;
            }
        }
    }

    public override void FillData(DData data)
    {
        // Maps the short keys boss, level and burdensBit from saved data onto the Other keys that
        // OnEnterBattle reads.
        BattleInfo.Other.SetInt("BossID", data.QueryInt("boss"));
        BattleInfo.Other.SetInt("BossLevel", data.QueryInt("level"));
        BattleInfo.Other.SetInt("BurdensBit", data.QueryInt("burdensBit"));
    }

    protected override void OnLoad()
    {
        LoadLevel().Coroutine();
    }

    private async ETVoid LoadLevel()
    {
        try
        {
            // The max HP is set first so that the Hp attribute copies it; the boss then spawns on
            // row / 2, e.g. 7 rows give row 3.
            SetEnemyMaxHp(31200000);
            var level = BossLevel;
            var config = UnitConfigCategory.Instance.Get(BossId);
            var unitData = BattleUnit.CreateEnemyUnitData(config.Id, level);
            unitData.BattleData.SetSpecialAttr("Hp", (Fix64)GetEnemyMaxHp());

            var row = SingleComponent<MapComponent>.Instance.GetMaxRow(unitData.Site);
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
                if (Boss.RefData.IsClose)
                {
                    var lineX = Boss.GetMapLimit(extraWidth: true);
                    // A close boss stands at lineX + AtkArea - FullBodyWidth + 2, e.g. 8 + 2 - 3 +
                    // 2 = 9; otherwise it stands at the castle's x plus the castle width plus its
                    // own attack area.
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

            // Each OnDying of the boss from here on calls OnBossDying.
            Boss.OnDying += OnBossDying;
            MsgManager.Publish("MonsterAppear", config.Id, level);

            // Preload is requested with its move flag false; on failure the load state is not
            // refreshed and no second MonsterAppear is sent.
            var result = await BattleInfo.PreloadBattle(false);
            if (!result)
            {
                return;
            }

            RefreshLoadState();
            MsgManager.Publish("MonsterAppear", config.Id, level);
        }
        catch (System.Exception ex)
        {
            Log.Error(ex);
        }
    }

    private void OnBossDying()
    {
        // Puts the boss back to the fixed max HP with zero HP cost, refills it and refreshes its
        // team's HP.
        SetEnemyMaxHp(31200000);
        SetEnemyCostHp(0);
        Boss.UnitData.BattleData.SetSpecialAttr("Hp", (Fix64)GetEnemyMaxHp());

        var lifeComponent = Boss.LifeComponent;
        lifeComponent.FillHp();
        BattleField.RefreshTeamHp(Boss.TeamData, 0, false);
    }

    public override DData ExportQuickData(bool isFull = true)
    {
        var data = base.ExportQuickData(isFull);
        if (isFull)
        {
            // Only full exports carry the boss and burden values, under the keys FillData reads
            // back.
            data.SetInt("level", BossLevel);
            data.SetInt("boss", BossId);
            data.SetInt("burdensBit", BurdensBit);
        }

        return data;
    }
}
