/*
 * Settles every remaining node of the next Diamond Adventure tier in one request when the auto
 * task value allows it, granting rewards as if each node had been played. It first rejects players
 * whose adventure is closed or already over, and players below level 100. It then walks the tier's
 * configs and applies the event of each node not yet passed, advancing InNode once per node. It
 * returns the role's exported bonus. Wheel and box nodes go through DoDiamondAdvWheel and
 * DoDiamondAdvBox, the same helpers the manual wheel and box commands call.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 钻石大冒险-自动模式
    /// </summary>
    public class CMD_DIAMONDADV_AUTO : RoleCommand
    {
        public override ushort GetMsgID() => 7507;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsOpenDiamondAdventure(true))
                return ResponseUtil.CommonError();

            if (player.DiamondAdventure.IsOver)
                return ResponseUtil.CommonError();

            if (player.Level < 100)
                return ResponseUtil.CommonError();

            // 1标示永久开启
            int status = player.DiamondAdventure.GetTaskValue((int)DiamondAdventureTaskType.Auto);
            int level = player.DiamondAdventure.Level + 1;
            // level is the 1-based tier, Level + 1. Example: with Level 4 the tier is 5. An auto
            // value of 7 runs the sweep, while a value of 3 skips it and returns plain success. A
            // value of exactly 1 also skips it.
            if (status != 1 && status >= level)
            {
                var allConfigs = DiamondAdventureDataConfigCategory.Instance.GetConfigs(level);
                if (allConfigs != null)
                {
                    foreach (var config in allConfigs)
                    {
                        bool recoverState = false;
                        // Nodes below InNode are skipped. Nodes above it are processed. The node
                        // at InNode is processed only while State is still Init.
                        if (player.DiamondAdventure.InNode > config.Index)
                        {
                            recoverState = false;
                        }
                        else if (player.DiamondAdventure.InNode < config.Index)
                        {
                            recoverState = true;
                        }
                        else
                        {
                            if (player.DiamondAdventure.State == (int)DiamondAdventureState.Init)
                                recoverState = true;
                        }

                        if (recoverState)
                        {
                            switch (config.EventType)
                            {
                                case (int)DiamondAdventureEventType.PassPort:
                                    player.Role.AddWeeklyTaskProg(2010, 1);
                                    break;
                                case (int)DiamondAdventureEventType.NormalBattle:
                                case (int)DiamondAdventureEventType.EliteBattle:
                                    // mark 这里默认三星通关
                                    var lst = config.GetBonusInfos();
                                    for (int i = 0; i < lst.Count; i++)
                                    {
                                        if ((ItemType)lst[i].Type == ItemType.DIAMOND)
                                        {
                                            int addValue = lst[i].Amount;
                                            // With the fantasy card, the amount is scaled by one
                                            // plus DiamondAdventureFeature1. Example: a feature
                                            // value of 0.5 turns 10 diamonds into 15.
                                            if (player.Role.IsInFantasyCard(0))
                                                addValue = ((CommonConfig.DiamondAdventureFeature1 + 1) * addValue).int_value;

                                            player.DiamondAdventure.GetDiamond += addValue;
                                            player.GiveBonus(lst[i].Type, lst[i].ClassId, addValue, LogPath.DiamondAdventure.AsString());
                                        }
                                        else
                                        {
                                            player.GiveBonus(lst[i].Type, lst[i].ClassId, lst[i].Amount, LogPath.DiamondAdventure.AsString());
                                        }
                                    }
                                    // A last node ends the run. It marks the adventure over, adds
                                    // one to the Boss task and records a DiamondAdvLevel step.
                                    if (config.IsLast)
                                    {
                                        player.DiamondAdventure.State = (int)DiamondAdventureState.Complete;
                                        player.DiamondAdventure.IsOver = true;
                                        player.DiamondAdventure.AddTaskValue((int)DiamondAdventureTaskType.Boss, 1);
                                        int nextLevel = player.DiamondAdventure.Level + 1;
                                        // Example: Level 28 sets NextLevel to 29. Level 29 gives
                                        // 30, which is not below 30, so NextLevel is left
                                        // unchanged.
                                        if (nextLevel < 30)
                                        {
                                            player.DiamondAdventure.NextLevel = nextLevel;
                                        }
                                        player.Role.AddTaskRecord(RecordKey.DiamondAdvLevel, 1);
                                    }
                                    break;
                                case (int)DiamondAdventureEventType.Wheel:
                                    // The DData these helpers return is not used here.
                                    player.DoDiamondAdvWheel();
                                    break;
                                case (int)DiamondAdventureEventType.Box:
                                    player.DoDiamondAdvBox();
                                    break;
                                default:
                                    // 未知
                                    break;
                            }

                            // Runs once per processed node, so after the sweep InNode points past
                            // the last node handled.
                            player.DiamondAdventure.InNode++;
                        }
                    }
                    var bonus = player.Role.ExportBonus();
                    var response = new DData();
                    response.Set("bonus", bonus);
                    return response;
                }
            }

            // Reached when the auto value condition fails or GetConfigs returns null for the tier.
            return await ResponseUtil.SuccessTask();
        }
    }
}
