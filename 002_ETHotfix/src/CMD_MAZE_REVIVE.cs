/*
 * Spends one item 1298 for message 9515 to revive and heal the whole maze party. Each character
 * entry in MazeInfo.PlayerData is sorted into fallen (HpP at or below 0) or living. Fallen
 * characters get full Hp, HpP 1 and SkillP 50 and may return to their recorded slot in the maze
 * team; living ones get full Hp and HpP 1, with SkillP unchanged. Afterwards BattleBuffCount is
 * set to 3 and the revive is logged.
 */
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    /// <summary>
    /// 复活
    /// </summary>
    public class CMD_MAZE_REVIVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9515;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (player.MazeInfo.CheckTimeOver())
            {
                return ResponseUtil.CommonError("MazeTimeOver");
            }

            // At least one item 1298 is required. It is spent after the party is scanned and
            // before any character is changed.
            if (player.GetItemNum(1298) <= 0)
            {
                return ResponseUtil.CommonError(ErrType.NotEnough_Item);
            }

            DData playerDataDData = player.MazeInfo.PlayerData;
            List<string> die = new List<string>();
            List<string> noDie = new List<string>();
            foreach (KeyValuePair<string, object> keyValuePair in playerDataDData)
            {
                //筛选奇怪数据
                if (keyValuePair.Key == "ShapeSkillRecord" || keyValuePair.Key == "EngramForgeSkillRecord")
                {
                }
                else
                {
                    Fix64 hp = (keyValuePair.Value as DData).QueryFix64("HpP");
                    if (hp <= 0)
                    {
                        die.Add(keyValuePair.Key);
                    }
                    else
                    {
                        noDie.Add(keyValuePair.Key);
                    }
                }
            }

            player.CostItem(1298, 1, "迷宫", true);
            TeamEns team = player.GetTeam(TeamType.Maze);
            foreach (string id in die)
            {
                DData character = playerDataDData.QueryData(id);
                if (character != null)
                {
                    character.SetInt("Hp", character.QueryInt("MaxHp"));
                    character.SetFix64("HpP", 1);
                    character.SetInt("SkillP",50);
                    // DieData gives the slot the character held. The unit returns there only if
                    // idx is not 0, the maze team exists, the slot is empty, and GetSlotMulti
                    // reports 0 for its UnitId.
                    int idx = player.MazeInfo.DieData.QueryInt(id);
                    //判断上阵位置
                    if (idx != 0 && team != null && team.GetUnit(idx) == null)
                    {
                        UnitEns unitEns = player.GetUnit(long.Parse(id));
                        if (unitEns != null)
                        {
                            (int slotC, int _) = team.GetSlotMulti(0, unitEns.UnitId);
                            if (slotC == 0)
                            {
                                team.UnitUp(idx, unitEns);
                            }
                        }

                    }
                }
            }
            // Living characters are topped up to full health, and their SkillP is left as it was.
            foreach (string id in noDie)
            {
                DData character = playerDataDData.QueryData(id);
                if (character != null)
                {

                    character.SetInt("Hp", character.QueryInt("MaxHp"));
                    character.SetFix64("HpP", 1);
                }
            }
            // Writes the edited data back through the PlayerData property.
            player.MazeInfo.PlayerData = playerDataDData;
            player.MazeInfo.BattleBuffCount = 3;
            DA.LogMaze(player.Role, 6, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            return ResponseUtil.Success;
        }
    }
}
