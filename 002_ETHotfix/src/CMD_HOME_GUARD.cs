/*
 * Handles the home guard mode: placing units into guard or charger slots and swapping them,
 * starting and settling battles, spending in-battle assist picks, and claiming progress and
 * endless rewards. The commands share player.HomeGuardInfo: Slots maps slot numbers to unit iids,
 * and starting a battle resets UnitLevel, Equip and AssistLevel, which the assist command then
 * raises. Settling needs a started battle, since it reads the battle team stored at the start and
 * then removes it. Wins advance Level or EndlessLevel; only a loss spends one of BattleNum. After
 * in-place changes to Slots, Equip or UnitLevel, the property is assigned to itself so its setter
 * runs.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Groups the home guard commands as nested classes; it has no members of its own.
    /// </summary>
    public class CMD_HOME_GUARD
    {
        /// <summary>
        /// 上下阵
        /// </summary>
        public class CMD_HOME_GUARD_UP_DOWN : RoleCommand
        {
            public override ushort GetMsgID()
            {
                return 8300;
            }

            /// <summary>
            /// Toggles a unit. If it is in the team, it is taken down. Otherwise it goes into the
            /// first free slot of the kind that matches its unit type, and the response carries
            /// that slot number in "s".
            /// </summary>
            public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
            {
                var iid = args.QueryLong("iid");
                UnitEns ens = player.GetUnit(iid);
                if (ens == null)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }

                // 检查同一Configid内是否已经有一个在队伍内了
                if(player.HomeGuardInfo.CheckSameInTeam(iid) == true)
                {
                    return ResponseUtil.CommonError("Unit_Up_SameConfig");
                }

                if (player.HomeGuardInfo.InTeam(iid))
                {
                    //下阵
                    string ret = player.HomeGuardInfo.DownUnit(iid);
                    // A non-empty string from DownUnit is returned as "s"; a null or empty result
                    // falls through to the Data_Error at the end.
                    if (!string.IsNullOrEmpty(ret))
                    {
                        return new DData { { "s", ret } };
                    }
                }
                else
                {
                    //上阵
                    if (!args.QueryBoolean("e"))
                    {
                        //检查等级解锁
                        HomeGuardLevelConfig lConfig = HomeGuardLevelConfigCategory.Instance.Get(player.HomeGuardInfo.Level + 1);
                        if (lConfig != null && !player.HomeGuardInfo.CheckSlotLock(lConfig.LockSlot))
                        {
                            return ResponseUtil.CommonError("HomeGuard_Team_Max");
                        }
                    }
                    // Slots is created on the first placement.
                    if(null == player.HomeGuardInfo.Slots)
                    {
                        player.HomeGuardInfo.Slots = new DData();
                    }

                    // Guard units try the guard slot list and all other types try the charger
                    // list, in list order.
                    var slots = ens.Config().UnitType == UnitType.Guard ? GlobalConstant.HomeGuardSlotGuard : GlobalConstant.HomeGuardSlotCharger;
                    foreach (var slot in slots)
                    {
                        // A slot counts as free if it has no entry yet or its entry holds iid 0.
                        // For example, with slots [1,2,3] where 1 holds a unit and 2 holds iid 0,
                        // the unit goes into 2.
                        if (player.HomeGuardInfo.Slots.TryGetValue(slot.ToString(), out object node))
                        {
                            if ((node as DData).QueryLong("iid", 0) == 0)
                            {
                                player.HomeGuardInfo.Slots.Set(slot.ToString(), new DData { { "iid", iid } });
                                // Assigns Slots to itself so the property setter runs after the
                                // in-place Set.
                                player.HomeGuardInfo.Slots = player.HomeGuardInfo.Slots;
                                return new DData { { "s", slot} };
                            }
                            continue;
                        }
                        else
                        {
                            player.HomeGuardInfo.Slots.Set(slot.ToString(), new DData { { "iid", iid } });
                            player.HomeGuardInfo.Slots = player.HomeGuardInfo.Slots;
                            return new DData { { "s", slot } };
                        }
                    }
                    // Every slot of the matching kind already holds a unit.
                    return ResponseUtil.CommonError("Unit_Up_Full");
                }

                // Reached only after a take-down whose DownUnit result was null or empty.
                return ResponseUtil.CommonError("Data_Error");
            }
        }

        /// <summary>
        /// 交换单位
        /// </summary>
        public class CMD_HOME_GUARD_CHANGE_UNIT : RoleCommand
        {
            public override ushort GetMsgID()
            {
                return 8304;
            }

            /// <summary>
            /// Moves the unit in "slot" to "toSlot" and puts whatever unit "toSlot" held back into
            /// "slot", or iid 0 when it held none, so the request is either a swap or a plain move.
            /// When both name the same slot, the unit is written back in place.
            /// </summary>
            public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
            {
                if(null == player.HomeGuardInfo.Slots)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }

                var slotka = args.QueryInt("slot");
                var slotid = args.QueryInt("toSlot");

                long targetiid = 0;
                // The source slot must resolve to one of the player's units; otherwise the request
                // fails before anything changes.
                if (player.HomeGuardInfo.Slots.TryGetValue(slotka.ToString(), out var tempa))
                {
                    targetiid = (tempa as DData).QueryLong("iid");
                }
                UnitEns target = player.GetUnit(targetiid);
                if (target == null)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }

                long targetiid2 = 0;
                // The destination iid is read before the destination is overwritten, so its unit
                // can be moved back to the source slot.
                if (player.HomeGuardInfo.Slots.TryGetValue(slotid.ToString(), out var tempb))
                {
                    targetiid2 = (tempb as DData).QueryLong("iid");
                }

                player.HomeGuardInfo.Slots.Set(slotid.ToString(), new DData { { "iid", targetiid} });
                UnitEns target2 = player.GetUnit(targetiid2);
                if (target2 != null)
                {
                    player.HomeGuardInfo.Slots.Set(slotka.ToString(), new DData { { "iid", targetiid2 } });
                }
                else
                {
                    // An empty destination leaves the source slot holding iid 0, which the
                    // placement command treats as free.
                    player.HomeGuardInfo.Slots.Set(slotka.ToString(), new DData { { "iid", 0 } });
                }
                player.HomeGuardInfo.Slots = player.HomeGuardInfo.Slots;

                return ResponseUtil.Success;
            }
        }

        /// <summary>
        /// 开始挑战
        /// </summary>
        public class CMD_HOME_GUARD_BATTLE : RoleCommand
        {
            public override ushort GetMsgID()
            {
                return 8301;
            }

            /// <summary>
            /// Starts a home guard battle after checking the next level config (unless endless),
            /// remaining tries, a non-empty team and the matching unlock. It then resets the
            /// per-battle state and registers the battle under a fresh seed, which is returned to
            /// the client.
            /// </summary>
            public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
            {
                bool isEndless = args.QueryBoolean("e");


                var level = player.HomeGuardInfo.Level;
                // For a normal run, the config for Level + 1 is the level being fought; an endless
                // run does not need it.
                HomeGuardLevelConfig config = HomeGuardLevelConfigCategory.Instance.Get(level + 1);
                if(!isEndless && config == null)
                {
                    return ResponseUtil.CommonError("");
                }

                //检查是否大于次数
                if (player.HomeGuardInfo.BattleNum <= 0)
                {
                    return ResponseUtil.CommonError("HomeGuard_NoTimes");
                }

                //检查是否有空位
                if (!player.HomeGuardInfo.CheakTeam())
                {
                    return ResponseUtil.CommonError("Team_Cant_Empty");
                }

                if (!isEndless)
                {
                    //是否能解锁
                    if (!player.HomeGuardInfo.CheckUnlockLevel())
                    {
                        return ResponseUtil.CommonError("HomeGuard_Battle_Lock");
                    }
                }
                else
                {
                    //无尽是否解锁
                    if (!player.IsUnlock((int)UnlockID.HomeGuardAdvanced))
                    {
                        return ResponseUtil.CommonError("HomeGuard_Battle_Lock");
                    }
                }

                // Rebuilds UnitLevel with an entry of lv 1 for each slot's iid; the assist command
                // later raises these up to 5.
                player.HomeGuardInfo.UnitLevel = new DData();

                foreach(var slot in player.HomeGuardInfo.Slots)
                {
                    long uiid = (slot.Value as DData).QueryLong("iid");
                    if ((slot.Value as DData).QueryLong("iid") == uiid)
                    {
                        player.HomeGuardInfo.UnitLevel.Set(uiid.ToString(), new DData { { "lv", 1 } });
                    }
                }

                player.HomeGuardInfo.UnitLevel = player.HomeGuardInfo.UnitLevel;

                // Equip and AssistLevel are cleared so assists from an earlier run do not carry
                // into this one.
                player.HomeGuardInfo.Equip = new DData();

                player.HomeGuardInfo.AssistLevel = 0;

                // The same id is kept in RandomSeed, stored with the battle and returned as
                // "seed".
                long battleSeed = IdGenerater.GenerateId();
                player.HomeGuardInfo.RandomSeed = battleSeed;
                int battleId = isEndless ? player.HomeGuardInfo.GetEndlessBattleId() : config.Id;
                int unitLevel = isEndless ? player.HomeGuardInfo.GetEndlessUnitLevel() : config.UnitLevel;
                // Endless runs use a fixed quality of 3 and take the battle id and unit level from
                // HomeGuardInfo; normal runs take all three from the level config.
                int quality = isEndless ? 3 : config.UnitQuality;

                player.AddBattle(BattleType.HomeGuard, battleSeed, TeamType.Attack, true, player.HomeGuardInfo.GetTeamDb(unitLevel, quality, battleId, isEndless));

                return new DData { { "seed", battleSeed } };
            }
        }

        /// <summary>
        /// 结束挑战
        /// </summary>
        public class CMD_HOME_GUARD_BATTLE_OVER : RoleCommand
        {
            public override ushort GetMsgID()
            {
                return 8303;
            }

            /// <summary>
            /// Settles the battle stored by CMD_HOME_GUARD_BATTLE. A claimed win is first checked
            /// by BattleHelper.QueryBattleAuto using the level data stored with the team; a failed
            /// check is returned as is, and the stored battle is kept. Otherwise the battle is
            /// removed and the reward or the loss is applied.
            /// </summary>
            public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
            {
                bool isWin = args.QueryBoolean("isWin");

                BattleType type = BattleType.HomeGuard;
                DData teamData = player.GetBattleTeam(type);
                bool isEndless = teamData.QueryBoolean("isEndless");
                if (isWin)
                {
                    // The stored "lv", "isEndless" and "enemyLevel" values are copied into args
                    // for the check.
                    args.Add("lv", teamData.QueryInt("lv"));
                    args.Add("isEndless", isEndless);
                    args.Add("enemyLevel", teamData.QueryInt("enemyLevel"));
                    DData ret = await BattleHelper.QueryBattleAuto(type, player, args, checkType: BattleCheckKind.Default);
                    if (ret != null && !ret.IsSuccess())
                    {
                        return ret;
                    }
                }
                // Runs for losses and for checked wins; after this, the stored team for this
                // battle type is gone.
                player.RemoveBattle(type);
                DData response = new DData();
                if (isWin)
                {
                    if (!isEndless)
                    {
                        //检查当前等级
                        var level = player.HomeGuardInfo.Level;
                        // The config is read before Level is raised, so the reward is that of the
                        // level just cleared: at Level 4, a win pays config 5 and sets Level to 5.
                        HomeGuardLevelConfig config = HomeGuardLevelConfigCategory.Instance.Get(level + 1);
                        if (config == null)
                        {
                            return ResponseUtil.CommonError("");
                        }

                        //奖励
                        player.HomeGuardInfo.Level += 1;
                        player.GiveBonus(config.GetBonusInfos(), "家园守卫");
                        DData bonusData = player.Role.ExportBonus();
                        response.Set("bonus", bonusData);
                        //获取英雄
                        if (config.AddUnit != null && config.AddUnit.Length > 0)
                        {
                            // Each added unit is created as a Boss in the bag and, if it comes
                            // back as a Boss, is set to level 1.
                            foreach (var cid in config.AddUnit)
                            {
                                long uid = 0;
                                player.AddSpecialUnit(ref uid, cid, "家园守卫", (int)UnitType.Boss, (int)UnitStateType.InBag);
                                UnitEns unit = player.GetUnit(uid);
                                if (unit != null)
                                {
                                    if (unit.Type == (int)UnitType.Boss)
                                    {
                                        unit.Level = 1;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        player.HomeGuardInfo.EndlessLevel += 1;
                        // Pays the first two entries of HomeGuardEndlessWinReward as the two
                        // leading GiveBonus arguments.
                        player.GiveBonus(CommonConfig.HomeGuardEndlessWinReward[0], CommonConfig.HomeGuardEndlessWinReward[1], "家园守卫", 0);
                        DData bonusData = player.Role.ExportBonus();
                        response.Set("bonus", bonusData);

                        // The new endless level is submitted to the home guard rank.
                        var rankLevel = player.HomeGuardInfo.EndlessLevel;
                        await Api.Rank.TryInsertAsync((int)RankTypeEnum.HomeGuard, player.Guid, rankLevel);
                    }
                }
                else
                {
                    //失败
                    player.HomeGuardInfo.BattleNum -= 1;
                }
                response.Set("isWin", isWin);
                return response;
            }
        }
        
        /// <summary>
        /// 选择助力
        /// </summary>
        public class CMD_HOME_GUARD_SELECT_ASSIST : RoleCommand
        {
            public override ushort GetMsgID()
            {
                return 8302;
            }

            /// <summary>
            /// Applies the assist at index "i" of GetAssists(). An id up to 1000 is an equipment
            /// config: a base item is appended while fewer than 6 are held, and any other item
            /// replaces the held item whose id equals its Parent. A larger id is a unit iid, whose
            /// UnitLevel entry is raised by one while it is below 5. Each success adds one to
            /// AssistLevel; every other path ends in Data_Error.
            /// </summary>
            public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
            {
                var index = args.QueryInt("i");

                List<long> assists = player.HomeGuardInfo.GetAssists();
                if (index >= assists.Count)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }

                var assistid = assists[index];

                //判断是装备 还是Busketid
                if (assistid <= 1000)
                {
                    HomeGuardEquipConfig config = HomeGuardEquipConfigCategory.Instance.Get((int)assistid);

                    if (config != null)
                    {
                        if (config.IsBaseEquip)
                        {
                            if (player.HomeGuardInfo.Equip.Count < 6)
                            {
                                // Keys are 1-based in insertion order: with two items held, the
                                // new one is stored under "3".
                                player.HomeGuardInfo.Equip.Add((player.HomeGuardInfo.Equip.Count + 1).ToString(), new DData { { "id", assistid } });
                                player.HomeGuardInfo.Equip = player.HomeGuardInfo.Equip;
                                player.HomeGuardInfo.AssistLevel += 1;
                                return ResponseUtil.Success;
                            }
                        }
                        else
                        {
                            foreach (var v in player.HomeGuardInfo.Equip)
                            {
                                var id = (v.Value as DData).QueryInt("id");
                                // Only the first held item whose id matches Parent is replaced.
                                if (id == config.Parent)
                                {
                                    (v.Value as DData).Set("id", assistid);
                                    player.HomeGuardInfo.Equip = player.HomeGuardInfo.Equip;
                                    player.HomeGuardInfo.AssistLevel += 1;
                                    return ResponseUtil.Success;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var unit in player.HomeGuardInfo.UnitLevel)
                    {
                        // UnitLevel keys are the iids written as strings when the battle started.
                        long uid = long.Parse(unit.Key);
                        var lv = (unit.Value as DData).QueryInt("lv");
                        // A unit already at lv 5, or an iid not in UnitLevel, is not upgraded, and
                        // the request fails.
                        if (uid == assistid && lv < 5)
                        {
                            (unit.Value as DData).Set("lv", lv + 1);
                            player.HomeGuardInfo.UnitLevel = player.HomeGuardInfo.UnitLevel;

                            player.HomeGuardInfo.AssistLevel += 1;
                            return ResponseUtil.Success;
                        }
                    }
                }

                return ResponseUtil.CommonError("Data_Error");
            }
        }
        
        /// <summary>
        /// 领取奖励
        /// </summary>
        public class CMD_HOME_GUARD_PROGRESS_REWARD : RoleCommand
        {
            public override ushort GetMsgID()
            {
                return 8305;
            }

            /// <summary>
            /// Claims, in one request, every reward of category "c" that CanClaimRewards allows.
            /// Each claim pays item 1201 in the amount from HomeGuardReward at the same index, and
            /// each paid index is marked with SetReward. The request returns success even when
            /// nothing was claimable.
            /// </summary>
            public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
            {
                int rewardType = args.QueryInt("c");

                for (int i = 0; i < CommonConfig.HomeGuardReward.Length; i++)
                {
                    if (player.HomeGuardInfo.CanClaimRewards(rewardType, i))
                    {
                        player.GiveBonus(1201, CommonConfig.HomeGuardReward[i], "家园守卫", 0);
                        player.HomeGuardInfo.SetReward(rewardType, i, true);
                    }
                }

                return ResponseUtil.Success;
            }
        }
        /// <summary>
        /// 无尽雷欧领取奖励
        /// </summary>
        public class CMD_HOME_GUARD_PROGRESS_REWARD_END : RoleCommand
        {
            public override ushort GetMsgID()
            {
                return 8306;
            }

            /// <summary>
            /// Checks the three endless reward slots of the current round in order. Each slot that
            /// CanClaimEndlessRewards allows pays 5 of item 1201 and adds one to EndlessReward.
            /// Because EndlessReward rises inside the loop, later checks in the same request see
            /// the earlier claims.
            /// </summary>
            public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
            {
                int round = player.HomeGuardInfo.GetEndlessRewardRound();
                for (int i = 0; i < 3; i++)
                {
                    if (player.HomeGuardInfo.CanClaimEndlessRewards(round, i))
                    {
                        player.GiveBonus(1201, 5, "家园守卫", 0);
                        player.HomeGuardInfo.EndlessReward += 1;
                    }
                }

                return ResponseUtil.Success;
            }
        }
    }
}
