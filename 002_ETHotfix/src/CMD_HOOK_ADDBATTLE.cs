/*
 * Restarts the idle battle of the type given in "battleType", using the seed already stored for
 * that battle and a begin time supplied by the client. For normal and tower battles the level
 * comes from the player's profile. For trial tower battles, the client's wave counts, team caches
 * and shape are passed through in otherData. Other types are cleared and flagged but not started.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 开始挂机战斗
    /// </summary>
    public class CMD_HOOK_ADDBATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5004;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            int beginTime = args.QueryInt("time");
            int battleType = args.QueryInt("battleType");
            HookBattleEns hookBattle = player.HookBattles.TryGet(battleType);
            // The team is read before Clear and put back after the start when it has entries.
            DData teamData = hookBattle.Team;
            // The seed is reused from the player's stored battle instead of generating a new id.
            long seed = player.GetBattleSeed((BattleType)battleType);
            DData otherData = new DData{ // port：BattleHelper.GetBattleRecord()
                { "seed", seed },
            };
            hookBattle.Clear();
            hookBattle.Flag = 1;
            switch ((BattleType)battleType)
            {
                case BattleType.Normal:
                    // LevelHelper turns the chapter and level into one overall level number.
                    int normalbattleLevel = LevelHelper.Instance.GetTotalLevelCount(player.Profile.BattleChapter, player.Profile.BattleLevel);
                    await hookBattle.StartHookBattle(BattleState.None, normalbattleLevel, TeamType.Attack, null, otherData);
                    break;
                case BattleType.Tower:
                    int battleLevel = player.Profile.TowerLevel;
                    await hookBattle.StartHookBattle(BattleState.None, battleLevel, TeamType.Attack, null, otherData);
                    break;
                case BattleType.TrialTowerAll:
                case BattleType.TrialTowerSingle:
                    {
                        var level = args.QueryInt("level");
                        otherData.Add("PvpEnmeyWave", args.QueryInt("PvpEnmeyWave"));
                        otherData.Add("PvpMyMaxWave", args.QueryInt("PvpMyMaxWave"));
                        otherData.Add("PvpMyWave", args.QueryInt("PvpMyWave"));
                        otherData.Add("teamcache", args.QueryData("teamcache"));
                        otherData.Add("eteamcache", args.QueryData("eteamcache"));

                        otherData.Add("Shape", args.QueryInt("Shape"));

                        // TrialTowerSingle starts with its own team type; TrialTowerAll uses the
                        // all-tower team type.
                        await hookBattle.StartHookBattle(BattleState.None, level, battleType == (int)BattleType.TrialTowerSingle ? TeamType.TrialTowerSingle : TeamType.TrialTowerAll, null, otherData);
                        break;
                    }
                default:
                    break;
            }
            // A null or empty saved team leaves whatever Team holds after the start.
            if ((teamData?.Count ?? 0) > 0)
            {
                hookBattle.Team = teamData;
            }
            hookBattle.BeginTime = beginTime;

            return await ResponseUtil.SuccessTask();
        }
    }
}
