/*
 * Removes the stored battle of the given type and clears its hook entry. For the two trial tower
 * types, the battle is re-added with the same seed and team, plus the client's
 * "TrialTowerCheckData" as inherit data.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 挂机战斗保存备份信息
    /// </summary>
    public class CMD_HOOK_CLEARBATTLE_SAVEDATA : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5011;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            int battleType = args.QueryInt("battleType");
            BattleType btType = (BattleType)battleType;
            // Team and seed are read before RemoveBattle, which runs before the null check. A
            // missing team therefore still removes the battle and returns Data_Error without
            // clearing the hook.
            DData teamData = player.GetBattleTeam(btType);
            long seed = player.GetBattleSeed(btType);
            player.RemoveBattle(btType);
            
            if (teamData == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            switch (btType)

            {
                // Other battle types are only removed, not re-added.
                case BattleType.TrialTowerSingle:
                    {
                        player.AddBattle(BattleType.TrialTowerSingle, seed, TeamType.TrialTowerSingle, true, teamData);
                        player.AddBattleInherit(BattleType.TrialTowerSingle, args.QueryData("TrialTowerCheckData"));
                        break;
                    }
                case BattleType.TrialTowerAll:
                    {
                        player.AddBattle(BattleType.TrialTowerAll, seed, TeamType.TrialTowerAll, true, teamData);
                        player.AddBattleInherit(BattleType.TrialTowerAll, args.QueryData("TrialTowerCheckData"));
                        break;
                    }
                default:
                    break;
            }
            // Clears the hook entry only if one exists.
            player.HookBattles.Get(battleType)?.Clear();

            return await ResponseUtil.SuccessTask();
        }
    }
}
