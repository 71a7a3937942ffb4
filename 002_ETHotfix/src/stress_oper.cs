/*
 * A Level 4 GM command that prepares players for stress tests and drives them, reading its
 * parameters from the nested "data" object. "init" runs at most once per player, guarded by the
 * "stress" profile flag. It grants fixed bonuses, a name, tutorials, slots, shapes, castle level,
 * every unit at set quality and level, map and tower progress, every configured system unlock, and
 * random Common and MapEvent teams. "rank" sets the role's max power, and "battle" registers a PvE
 * or PvP battle, runs it automatically and removes it. Unknown types return an error.
 */
using ETModel;

namespace ETHotfix
{
    public class stress_oper : IGMCommand
    {
        public override int Level => 4;

        public override async ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");
            DData param = args.QueryData("data");
            switch (type)
            {
                case "init":
                {
                    if (!player.Profile.GetBoolean("stress"))
                    {
                        // The flag is set before any grant. A second init then does nothing, even
                        // if a later step threw.
                        player.Profile.SetBoolean("stress", true);
                        player.Charge.TotalCharged = 30;
                        player.GiveBonus(1001, 9999999, "GM");
                        player.GiveBonus(1002, 9999999, "GM");
                        player.GiveBonus(1201, 999999, "GM");
                        player.GiveBonus(1217, 999999, "GM");

                        var newName = param.QueryString("name");
                        // The profile name changes only when NameComponent accepts the new name
                        // for this player's Guid.
                        if (await NameComponentSystem.TrySetName(SingleComponent<NameComponent>.Instance, player.Guid, newName))
                        {
                            player.Figure.Name = newName;
                        }

                        role_oper.SetTutorial(player, "all");
                        player.Role.SetSlotUnlock(UnitSlotConfigCategory.Instance.Get(201), true);
                        player.Role.SetSlotUnlock(UnitSlotConfigCategory.Instance.Get(302), true);
                        player.Role.SetSlotUnlock(UnitSlotConfigCategory.Instance.Get(304), true);
                        role_oper.UnlockShape(player);

                        unit_oper.SetCastleLevel(player, 68, false);
                        unit_oper.GainAllUnit(player);

                        // Quality is set on every unit in a first pass, then level 145 in a second
                        // pass.
                        foreach (UnitEns unit in player.Role.UnitContainer.Values)
                        {
                            unit_oper.SetUnityQuality(player, unit, 0);
                        }


                        foreach (UnitEns unit in player.Role.UnitContainer.Values)
                        {
                            unit_oper.SetUnitLevel(player, unit, 145);
                        }
                        // Map and tower jumps are awaited one after another, and both come before
                        // the system unlocks.
                        await role_oper.JumpMapLevel(player, 165, false);
                        await role_oper.JumpTower(player, 165, false);
                        
                        await UnlockAll(player);

                        // Teams are built last, after every unit exists with its final quality,
                        // because TeamUp selects Guard and Charger units by quality.
                        TeamUp(player, TeamType.Common);
                        TeamUp(player, TeamType.MapEvent);
                    }

                    break;
                }
                case "rank":
                {
                    player.Role.SetMaxPower(param.QueryLong("value"));
                    break;
                }
                case "battle":
                {
                    var teamType = param.QueryEnum<TeamType>("team");
                    BattleType battleType = param.QueryEnum<BattleType>("type");

                    BattleCheckKind kind = param.QueryEnum<BattleCheckKind>("kind");
                    
                    bool pvp = param.QueryBoolean("pvp");
                    // PvE registers the battle with the team type alone. PvP uses the "enemy"
                    // data, or the player's own Common team when it is absent, as the opponent,
                    // then attaches the player's team.
                    if (!pvp)
                    {
                        player.AddBattle(battleType, IdGenerater.GenerateId(), teamType);
                    }
                    else
                    {
                        DData enemy = param.QueryData("enemy");
                        if (enemy == null)
                        {
                            enemy = player.GetTeamDb(TeamType.Common);
                        }
                        player.AddBattle(battleType, IdGenerater.GenerateId(), enemy);

                        player.AddBattleTeam(battleType, teamType);
                    }

                   
                    var data = await BattleHelper.QueryBattleAuto(battleType, player, param.QueryData("data"), kind);
                    // The battle is removed right after the auto run, before its result is
                    // checked. A null result counts as success.
                    player.RemoveBattle(battleType);

                    if (data != null && !ErrType.IsSuccess(data))
                    {
                        return ResponseUtil.CommonError(ErrType.GetErrorDesc(data));
                    }

                    break;
                }
                default:
                {
                    return ResponseUtil.CommonError("未支持的指令类型" + type);
                }
            }

            return await ResponseUtil.SuccessTask();
        }
        
        
      
        
        /// <summary>
        /// Tries ids 0 through 173 in order. It skips ids without a config and ids already
        /// unlocked, and awaits each UnlockSystem call before moving to the next.
        /// </summary>
        private static async ETTask UnlockAll(Player player)
        {
            for (int i = 0; i < 174; i++)
            {
                if (SingleComponent<UnlockHelper>.Instance.GetConfig(i, false) == null)
                {
                    continue;
                }

                if (player.IsUnlock(i))
                {
                    continue;
                }
                
                await player.UnlockSystem(i, true);
            }
        }

        /// <summary>
        /// Does nothing when the player has no team of this type. Otherwise it picks a random shape
        /// and builds a new slot map from shuffled unit lists, replaces team.Slots, refreshes the
        /// team's slots, and updates the role's team record.
        /// </summary>
        public static void TeamUp(Player player, TeamType teamType)
        {
            var team = player.GetTeam(teamType);
            if (team != null)
            {
                team.SetShape(RandomX.I.SelectItem(ShapesConfigCategory.Instance.GetKeys()));

                DData slots = new DData();
                var unitList = player.UnitContainer.GetUnitsByUnitType(UnitType.Guard, unit => unit.Quality.IsQualityGreaterOrEqual(Quality.Red));
                RandomX.I.Disorder(unitList);
                // Slot ids map onto shuffled list positions; for example, slot 103 takes
                // unitList[2]. Only Guard units of Red quality or higher are candidates.
                for (int i = 101; i <= 106; i++)
                {
                    slots.Set(UnitSlotConfig.KEY(i), unitList[i - 101]);
                }


                unitList = player.UnitContainer.GetUnitsByUnitType(UnitType.Charger, unit => unit.Quality.IsQualityGreaterOrEqual(Quality.Red));
                RandomX.I.Disorder(unitList);
                // Slots 201 and 202 take the first two shuffled Charger units of Red quality or
                // higher.
                for (int i = 201; i <= 202; i++)
                {
                    slots.Set(UnitSlotConfig.KEY(i), unitList[i - 201]);
                }

                unitList = player.UnitContainer.GetUnitsByUnitType(UnitType.Castle);
                RandomX.I.Disorder(unitList);
                // Castle, Army, Turret and Armor each fill one slot with the first unit of their
                // shuffled list.
                slots.Set(UnitSlotConfig.KEY(10000), unitList[0]);

                unitList = player.UnitContainer.GetUnitsByUnitType(UnitType.Army);
                RandomX.I.Disorder(unitList);
                slots.Set(UnitSlotConfig.KEY(301), unitList[0]);

                unitList = player.UnitContainer.GetUnitsByUnitType(UnitType.Turret);
                RandomX.I.Disorder(unitList);
                slots.Set(UnitSlotConfig.KEY(302), unitList[0]);

                unitList = player.UnitContainer.GetUnitsByUnitType(UnitType.Armor);
                RandomX.I.Disorder(unitList);
                slots.Set(UnitSlotConfig.KEY(304), unitList[0]);

                team.Slots = slots;
                team.RefreshSlots(false);
                player.Role.Team.Refresh(team);
            }
            
        }
    }
}
