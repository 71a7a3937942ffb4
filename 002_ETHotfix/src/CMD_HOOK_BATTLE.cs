/*
 * Starts a new idle battle for an existing hook entry. CheckBattle first validates the normal
 * stage level limit and race tower tries. The hook is then reset with a fresh seed and the current
 * game time, and its level is set by battle type. ContinueHookBattle is started at the player's
 * fight speed without being awaited. Trial tower battles also need today's mode to match and the
 * daily bit to be clear; the single mode also needs a team with guards that includes unit 101.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 开始战斗
    /// </summary>
    public class CMD_HOOK_BATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5005;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            var race = args.QueryInt("race");
            var battleType = args.QueryInt("battleType");
            // Unlike CMD_HOOK_ADDBATTLE, a missing hook entry fails here.
            HookBattleEns hook = player.HookBattles.Get(battleType);
            if (hook == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var ret = CheckBattle(player, race, battleType);
            if (ret != null) // 错误信息
            {
                return ret;
            }
            // The checks inside the switch run after this reset, so a race tower or trial tower
            // refusal leaves the hook already cleared.
            hook.Clear();
            hook.Flag = 1;
            hook.State = (int)HookBattleState.NotReady;
            hook.BeginTime = DateMgr.Game.Now;
            var otherData = new DData { { "seed", IdGenerater.GenerateId() } };
            // The switch uses the type stored on the hook, not the "battleType" argument.
            var bt = (BattleType)hook.Type;
            switch (bt)
            {
                case BattleType.Normal:
                    hook.Level = LevelHelper.Instance.GetTotalLevelCount(player.Profile.BattleChapter, player.Profile.BattleLevel);
                    break;
                case BattleType.Tower:
                    hook.Level = player.Profile.TowerLevel;
                    break;
                case BattleType.RaceTower:
                    {
                        var times = player.Role.GetRaceTowerLeftTimes(race);
                        if (times <= 0)
                        {
                            return ResponseUtil.CommonError("RaceTower_Floor");
                        }
                        // Encodes race and floor together: race 3 with 12 floors recorded gives 3
                        // * 10000 + 13 = 30013.
                        hook.Level = race * 10000 + (player.GetRecord(1516, race) + 1);
                        player.Role.SerProfile.RaceTowerTime = DateMgr.Game.GetDayStartTime(); // 避免跨天后资料没有马上同步，通过结算一次次数。（因为现在专属次数要用结算后的才准确，所以这里没调用【SetRaceTowerTimes】)
                    }
                    break;
                case BattleType.TrialTowerSingle:
                case BattleType.TrialTowerAll:
                    {
                        // Type 33 is taken as the single mode; single needs today's type 0, and
                        // the all mode needs type 1.
                        var single = 33 == hook.Type;
                        if (TrialTowerExtension.GetTodayType() != (single ? 0 : 1) || player.TrialTowerInfo.CheckDailyBit(single, 0) == true)
                        {
                            return ResponseUtil.CommonError("TrialTower_DailyChange");
                        }

                        //检查阵容内是否有决斗盟友
                        if (single == true)
                        {
                            TeamEns team = player.GetTeam(TeamType.TrialTowerSingle);
                            if (team == null || team.GetGuardCount() <= 0)
                            {
                                return ResponseUtil.CommonError("Battle_NotMatch");
                            }

                            if (team.GetUnit(101) == null)
                            {
                                return ResponseUtil.CommonError("Battle_NotMatch");
                            }
                        }

                        // The level is the current storey for the chosen mode.
                        hook.Level = player.TrialTowerInfo.GetStorey(single);

                        // Wave counts start at 0 and team caches at null; CMD_HOOK_ADDBATTLE later
                        // fills them from the client's values.
                        otherData.Add("PvpEnmeyWave", 0);
                        otherData.Add("PvpMyWave", 0);
                        otherData.Add("teamcache", null);
                        otherData.Add("eteamcache", null);

                        otherData.Add("Shape", player.GetTeamDb(TeamType.Attack).QueryData("team").QueryInt("Shape"));
                        if (single == true)
                        {
                            DData data = player.GetTeamDb(TeamType.TrialTowerSingle);
                            otherData.Add("PvpMyMaxWave", TrialTowerExtension.GetTrialTowerSinglePlayerWave(data));
                        }
                        else
                        {
                            otherData.Add("PvpMyMaxWave", 0);
                        }
                        break;
                    }
                default:
                    break;
            }
            hook.OtherData = otherData; // 战报保留的字段
            // FightSpeed indexes GameTimeScale to pick the battle speed.
            float speed = CommonConfig.GameTimeScale[player.Role.Profile.FightSpeed];
            // Coroutine() starts the battle without awaiting it, so success is returned while the
            // battle runs.
            hook.ContinueHookBattle(speed).Coroutine();

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Returns an error response for a normal battle when the player level is below the stage
        /// limit, or for a race tower with no tries left. Any other case returns null, which the
        /// caller reads as passed.
        /// </summary>
        private DData CheckBattle(Player player, int race, int battleType)
        {
            BattleType type = (BattleType)battleType;
            switch (type)
            {
                case BattleType.Normal:
                    // 关卡等级限制
                    int bLevel = LevelHelper.Instance.GetLimitLevel(player.Role.Profile.BattleChapter, player.Role.Profile.BattleLevel);
                    if (player.Level < bLevel)
                    {
                        return ResponseUtil.CommonError("Castle_LevelLimit", bLevel.ToString());
                    }
                    break;
                case BattleType.RaceTower:
                    var times = player.Role.GetRaceTowerLeftTimes(race);
                    if (times <= 0)
                    {
                        return ResponseUtil.CommonError("RaceTower_Floor");
                    }
                    break;
            }
            return null;
        }
    }
}
