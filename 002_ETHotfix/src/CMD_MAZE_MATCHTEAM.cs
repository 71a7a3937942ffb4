/*
 * Finds the opponent team for a maze battle node (type 2 or 7) for message 9501 and returns its
 * team data. When the node has no TeamIndex yet, it builds a power band from the player's MaxPower
 * and a MazeMatchConfig for the floor, battle level and coming battle count. With a floor-based
 * chance it tries a real player's team inside that band; otherwise it builds a robot team from the
 * player's base team, tuned toward a random power in the band. The chosen team is stored in
 * MatchTeamComponent and its key in the node, so later requests for that node return the same
 * team.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 迷宫匹配对手
    /// </summary>
    public class CMD_MAZE_MATCHTEAM : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9501;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MazeNodeEns ens = player.MazeNodeContainer.GetNode(args.QueryString("id"));
            // Only an existing node that is not at state 4 and is of type 2 or 7 is accepted.
            if (ens == null || ens.NodeState == 4)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            if (ens.NodeType!=2&&ens.NodeType != 7)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            // InNode is set before matching, including when the node already has a team.
            player.MazeInfo.InNode = int.Parse(ens.Index);
            if (string.IsNullOrEmpty(ens.TeamIndex))
            {
                //最大势力
                long targetPower = player.MazeInfo.MaxPower;
                // The number of this fight: the battles recorded so far plus one.
                int count= player.MazeInfo.BattleCount1 + player.MazeInfo.BattleCount2+1;
                //匹配战力范围
                MazeMatchConfig config = MazeMatchConfigCategory.Instance.GetConfig(player.MazeInfo.InStorey, ens.BattleLevel, count);
                //是否首次战斗
                bool isFirst = player.Role.GetTaskRecord(TaskType.MazeIsFirstFight) == 0;
                //匹配匹配范围
                long start = targetPower*(isFirst? config.TempStart:config.Start) / 100;
                // The band is a percentage of MaxPower, using the Temp bounds before the first
                // maze fight. For example, MaxPower 10000 with Start 90 and End 110 gives start
                // 9000 and end 10999.
                long end = targetPower * (isFirst ? config.TempEnd : config.End) / 100 - 1;
                //获取玩家概率
                int ran = RandomX.I.Next(1, 101);
                RankRecord rankRecord = null;
                // ran runs from 1 to 100, and a real player is tried when ran does not exceed the
                // floor's entry in MazeBattlePlayerProb, indexed by InStorey minus 1.
                if (ran <= CommonConfig.MazeBattlePlayerProb[player.MazeInfo.InStorey-1])
                {
                    rankRecord = await  PlayerComponentSystem.QueryZonePlayerByPower(SingleComponent<PlayerComponent>.Instance, start, end, player.Guid);
                }
                // The player's own record is passed over, and a found player with no LocalPlayer
                // team falls through to the robot path.
                if (rankRecord!=null&&rankRecord.Guid!=player.Guid)
                {
                    //存在合适对手
                    long otherUid = RadixHelper.UID(rankRecord.Guid);
                    DData teamData = await Api.Player.GetTeamAsync(otherUid, TeamType.LocalPlayer);
                    if (teamData!=null)
                    {
                        //为了浮动 所以需要再次计算一次
                        long tempPower = TeamData.GetTempTeamPower(teamData);
                        //计算偏差
                        long lastDifference = Math.Abs(tempPower - targetPower);
                        // The real player's team is stored like a robot: IsRobot is set to true
                        // and Power to the recomputed value.
                        MatchTeamEntity matchTeamEntity = MathTeamSystem.Add(SingleComponent<MatchTeamComponent>.Instance, teamData, "");
                        matchTeamEntity.Power = tempPower;
                        matchTeamEntity.IsRobot =  true;
                        ens.TeamIndex = matchTeamEntity.Index;
                        DData team = MathTeamSystem.GetTeam(SingleComponent<MatchTeamComponent>.Instance, ens.TeamIndex);
                        DData scriptJson = new DData();
                        scriptJson.SetData("team", team);
                        return scriptJson;
                    }
                }
                //创造机器人
                long rActorId = IdGenerater.GenerateId();
                DData team1 = MathTeamSystem.GetTeam(SingleComponent<MatchTeamComponent>.Instance, player.MazeInfo.BaseTeamIndex);
                // The robot's target power is drawn again between start and end, both cast to int.
                targetPower = RandomX.I.Next((int)start, (int)end);
                // CreateRefRobotTeam builds the robot from the player's base team under a new
                // actor id. GetTempTeamPower2Target then tunes it toward the target and returns
                // the power reached, which is stored in both the team data and the entity.
                DData rTeam = TeamData.CreateRefRobotTeam(rActorId, team1);
                long rPower = TeamData.GetTempTeamPower2Target(rTeam, targetPower);
                rTeam.SetLong("ActorId", rActorId);
                rTeam.SetLong("power", rPower);
                rTeam.SetBoolean("IsRobot", true);
                MatchTeamEntity matchTeamEntity2 = MathTeamSystem.Add(SingleComponent<MatchTeamComponent>.Instance, rTeam, "");
                matchTeamEntity2.Power = rPower;
                matchTeamEntity2.IsRobot = true;
                ens.TeamIndex = matchTeamEntity2.Index;
            }
            // A new robot and a node that already had a TeamIndex both end here, reading the team
            // back from the component.
            DData team2 = MathTeamSystem.GetTeam(SingleComponent<MatchTeamComponent>.Instance, ens.TeamIndex);
            DData scriptJson2 = new DData();
            scriptJson2.SetData("team", team2);
            return scriptJson2;
        }
    }
}
