/*
 * Cancels a running idle battle. If the hook has not finished, it registers the battle with the
 * hook's team and seed for the normal, tower and trial tower types, then stops the hook. It then
 * restores the team and other data marked "cancel", sets the level from the request and records
 * the old begin time as the end time. The response carries the seed, or "finished" when the hook
 * had already finished.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 结束挂机战斗
    /// </summary>
    public class CMD_HOOK_ENDBATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5006;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            int battType = args.QueryInt("battleType");
            HookBattleEns hookBattle = player.HookBattles.Get(battType);
            if (hookBattle == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Ensures OtherData exists so the seed read and the "cancel" flag below have a target.
            if (hookBattle.OtherData == null)
            {
                hookBattle.OtherData = new DData();
            }
            long seed = 0;
            if (!hookBattle.IsFinish)
            {
                DData teamData = hookBattle.Team;
                DData otherData = hookBattle.OtherData;
                seed = otherData.QueryLong("seed");
                // A seed of 0 or below is replaced by a new id, which is also the one returned.
                if (seed <= 0)
                {
                    seed = IdGenerater.GenerateId();
                }

                // Other battle types register no battle but are still stopped and reset below.
                switch ((BattleType)battType)

                {
                    case BattleType.Normal:// port：BattleHelper.GetBattleRecord()
                        {
                            player.AddBattle(BattleType.Normal, seed, TeamType.Attack, true, teamData);
                            break;
                        }
                    case BattleType.Tower:
                        {
                            player.AddBattle(BattleType.Tower, seed, TeamType.Attack, true, teamData);
                            break;
                        }
                    case BattleType.TrialTowerSingle:
                        {
                            player.AddBattle(BattleType.TrialTowerSingle, seed, TeamType.TrialTowerSingle, true, teamData);
                            break;
                        }
                    case BattleType.TrialTowerAll:
                        {
                            player.AddBattle(BattleType.TrialTowerAll, seed, TeamType.TrialTowerAll, true, teamData);
                            break;
                        }
                    default:
                        break;
                }

                int time = hookBattle.BeginTime; // hookBattle.Clear()会清0
                hookBattle.Clear(); // 停止正在进行的战斗计时
                otherData.SetBoolean("cancel", true);
                int level = args.QueryInt("level");
                // Team and OtherData are put back after Clear, with Flag 1, so the hook still
                // holds the cancelled battle's data.
                hookBattle.Team = teamData;
                hookBattle.OtherData = otherData;
                hookBattle.Level = level;
                hookBattle.Flag = 1;
                hookBattle.EndTime = time;

                return new DData
                {
                    { "seed", seed },
                };
            }            

            // A finished hook is left as it is, apart from the OtherData created above.
            return new DData{
                {"finished",true}
            };
        }
    }
}
