/*
 * Applies a maze hospital node (node type 4) chosen for message 9505. After the time-out, click
 * and node checks, it marks the node at state 4 and applies option "s". Option 1 revives one
 * random fallen character, or, when none has fallen, fully heals the most wounded one. Option 2
 * adds 0.3 to every living character's HpP, capped at 1, and option 3 sets the "p28" flag once.
 * The edited character data is written back to MazeInfo.PlayerData, and the visit is logged.
 */
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    /// <summary>
    /// 医院服务
    /// </summary>
    public class CMD_MAZE_HOSPITAL_POINT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9505;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (player.MazeInfo.CheckTimeOver())
            {
                return ResponseUtil.CommonError("MazeTimeOver");
            }

            string nodeId = args.QueryString("id");
            // The id arrives as a string. The numeric form drives the click check, the random seed
            // and the log, while the string form looks up the node.
            int id = int.Parse(nodeId);
            if (!player.MazeInfo.CheckCanClick(id))
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            MazeNodeEns nodeEns = player.MazeNodeContainer.GetNode(nodeId);
            // Only an existing type-4 node not yet at state 4 qualifies. This handler sets state 4
            // below, so a repeated request for the same node fails this check.
            if (nodeEns == null || nodeEns.NodeState == 4 || nodeEns.NodeType != 4)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            int type = args.QueryInt("s");
            DData result = new DData();
            nodeEns.NodeState = 4;
            DData playerDataDData = player.MazeInfo.PlayerData;
            // Any other value of "s" changes nothing but the node state and the log, and returns
            // an empty result.
            switch (type)
            {
                case 1:
                    List<string> die = new List<string>();
                    DData cur = null;
                    string curId = string.Empty;
                    // Every entry except ShapeSkillRecord and EngramForgeSkillRecord is read as a
                    // character DData keyed by its unit guid, which is parsed later for GetUnit.
                    foreach (KeyValuePair<string, object> keyValuePair in playerDataDData)
                    {
                        //筛选奇怪数据
                        if (keyValuePair.Key == "ShapeSkillRecord" || keyValuePair.Key == "EngramForgeSkillRecord")
                        {
                        }
                        else
                        {
                            Fix64 hp = (keyValuePair.Value as DData).QueryFix64("HpP");
                            // HpP is the character's fraction of MaxHp, and a value of zero or
                            // below counts as fallen.
                            if (hp <= 0)
                            {
                                die.Add(keyValuePair.Key);
                            }
                            else
                            {
                                // Tracks the living character with the lowest HpP. Because the
                                // comparison is strict, a tie keeps the first one seen; for
                                // example, HpP 0.8, 0.4, 0.4 selects the first 0.4.
                                if (cur == null)
                                {
                                    cur = keyValuePair.Value as DData;
                                    curId = keyValuePair.Key;
                                }
                                else if (hp < cur.QueryFix64("HpP"))
                                {
                                    cur = keyValuePair.Value as DData;
                                    curId = keyValuePair.Key;
                                }
                            }
                        }
                    }

                    // Reviving takes priority, so the most wounded living character is restored
                    // only when nobody has fallen.
                    if (die.Count != 0)
                    {
                        // The seed adds the maze seed, the node id and the floor times 100, so the
                        // same inputs give the same seed. For example, seed 1000, node 12 and
                        // floor 3 give 1312.
                        using (RandomX random = RandomX.Get(player.MazeInfo.RandomSeed + id+ player.MazeInfo.InStorey * 100))
                        {
                            string guid = random.SelectItem(die);
                            DData character = playerDataDData.QueryData(guid);
                            if (character != null)
                            {
                                result.Set("result", "revive");
                                result.Set("iid", guid);
                                // A revived character gets full Hp, HpP 1 and SkillP 50.
                                character.SetInt("Hp", character.QueryInt("MaxHp"));
                                character.SetFix64("HpP", 1);
                                character.SetInt("SkillP",50);
                                // DieData maps the guid to the team slot the character held, and
                                // an idx of 0 is treated as no slot.
                                int idx = player.MazeInfo.DieData.QueryInt(guid);
                                //判断上阵位置
                                TeamEns team = player.GetTeam(TeamType.Maze);
                                // The unit goes back into its slot only if the maze team exists,
                                // that slot is empty, the unit still exists, and GetSlotMulti
                                // reports 0 for its UnitId.
                                if (idx != 0 && team != null && team.GetUnit(idx) == null)
                                {
                                    UnitEns unitEns = player.GetUnit(long.Parse(guid));
                                    if (unitEns!=null)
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
                    }
                    else if (cur != null)
                    {
                        // The living character found above is healed to full with SkillP 50, the
                        // same values a revive gives.
                        result.Set("result", "restore");
                        result.Set("iid", curId);
                        cur.SetInt("Hp", cur.QueryInt("MaxHp"));
                        cur.SetFix64("HpP", 1);
                        cur.SetInt("SkillP",50);
                    }

                    break;

                case 2:
                    foreach (KeyValuePair<string, object> keyValuePair in playerDataDData)
                    {
                        //筛选奇怪数据
                        if (keyValuePair.Key == "ShapeSkillRecord" || keyValuePair.Key == "EngramForgeSkillRecord")
                        {
                        }
                        else
                        {
                            Fix64 hp = (keyValuePair.Value as DData).QueryFix64("HpP");
                            if (hp > 0)
                            {
                                // Adds 0.3 to the fraction and caps it at 1, then sets Hp to MaxHp
                                // times the new fraction. For example, MaxHp 1000 at HpP 0.5
                                // becomes HpP 0.8 and Hp 800, while HpP 0.9 caps at 1 and Hp 1000.
                                // Fallen characters stay at zero.
                                hp += 0.3f;
                                if (hp > 1)
                                {
                                    hp = 1;
                                }

                                (keyValuePair.Value as DData).SetInt("Hp", ((keyValuePair.Value as DData).QueryInt("MaxHp") * hp).int_value);
                                (keyValuePair.Value as DData).SetFix64("HpP", hp);
                            }
                        }
                    }

                    break;

                case 3:
                    // Option 3 is refused when six battles are counted, six boxes are opened, or
                    // p28 is already set, so the flag can be set only once.
                    if (player.MazeInfo.BattleCount1 + player.MazeInfo.BattleCount2 == 6 ||
                        player.MazeInfo.BoxCount == 6 || player.MazeInfo.GetBoolean("p28"))
                    {
                        return ResponseUtil.CommonError(ErrType.Data_Error);
                    }

                    player.MazeInfo.SetBoolean("p28", true);
                    break;
            }
            // Writes the edited dictionary back through the PlayerData property for every option.
            player.MazeInfo.PlayerData = playerDataDData;
            // Logged with type 5, the node id, node type 4 and the current floor; the chosen
            // option is not recorded.
            DA.LogMaze(player.Role, 5, 0, id, 4, 0, 0, player.MazeInfo.InStorey, 0, 0, 0);
            return result;
        }
    }
}
