/*
 * Handles a player's maze requests: entering and buying at shop nodes, claiming pets at pub nodes,
 * taking floor rewards and moving to the next floor, choosing remains after fights, the automatic
 * assistant win, and starting, skipping and settling battles. Most handlers first refuse once the
 * maze time is over. They then check that the target node can be clicked and has the expected type
 * and state, and answer "Data_Error" if not. State is shared through player.MazeInfo (floor
 * InStorey, current node InNode, floor reward flags, remains, team and enemy caches) and
 * player.MazeNodeContainer. Battles need a fixed order: start stores a seed and team caches, jump
 * compares against that seed, and settlement reads the stored result, removes the battle and
 * writes hit points back.
 */
using System.Collections.Generic;
using ETModel;


namespace ETHotfix
{
    /**
     * 商店 进入/离开
     * {
     *      "1":"id" 	       //迷宫节点id
     * }
     */
    public class CMD_MAZE_SHOP_ENTER_EXIT : RoleCommand
    {
        public override ushort GetMsgID() => 9506;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            // The id arrives as a string and int.Parse throws on a missing or non-numeric value
            // instead of giving an error response. The string is used for the node lookup and the
            // integer for the click check and InNode.
            var id = args.QueryString("id");
            int idInt = int.Parse(id);

            if(!player.MazeInfo.CheckCanClick(idInt))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var node = player.MazeNodeContainer.GetNode(id);
            if (node == null|| node.NodeState == 4 || node.NodeType != 6)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }

            // The first call for a node makes it current with state 1. A second call while it is
            // still current sets state 4, which the check above then refuses, so entering and
            // leaving works as a one-time toggle. InNode keeps this id after leaving.
            if(player.MazeInfo.InNode != idInt)
            {
                node.NodeState = 1;
                player.MazeInfo.InNode = idInt;
            }
            else
            {
                node.NodeState = 4;
            }
            
            return ResponseUtil.Success;            
        }
    }

    /**
     * 商店 购买
     * {
     *      "1":"id" 	        //迷宫节点id
     *      "2":"index"         //商品序号 0,1,2
     * }
     */
    public class CMD_MAZE_SHOP_BUY : RoleCommand
    {
        public override ushort GetMsgID() => 9507;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            var id = args.QueryInt("id");
            if(!player.MazeInfo.CheckCanClick(id))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var node = player.MazeNodeContainer.GetNode(id);
            // Buying also requires the player to be inside this node, as set by the enter command.
            if (node == null|| node.NodeState == 4 || node.NodeType != 6|| id != player.MazeInfo.InNode)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }

            int index = args.QueryInt("index");
            // GetShopData gives the config ids on offer and index selects one of them; a list of
            // three accepts only 0, 1 or 2.
            var list = player.MazeInfo.GetShopData();
            if(list == null || index < 0 || index >= list.Count)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var sid = list[index];

            var sconfig = MazeSecretShopConfigCategory.Instance.Get(sid);
            if(sconfig == null)
            {
                return ResponseUtil.CommonError("");
            }

            // The diamond check comes before the sold check, so a player short of diamonds gets
            // NotEnough_Diamond even for an item already bought.
            if(!player.CheckDiamond(sconfig.CostCount))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }

            if(node.CheckShopFlag(index))
            {
                return ResponseUtil.CommonError("Activity_Shopout");
            }
            // The sold flag is set before diamonds are taken and bonuses given, so each index of a
            // node can be bought once.
            node.SetShopFlag(index,true);

            // An item with zero cost skips UseDiamond but still grants its bonuses.
            if(sconfig.CostCount > 0)
            {
                player.UseDiamond(sconfig.CostCount,"迷宫");
            }

            var bonus = sconfig.GetBonusInfos();
            if(bonus?.Count > 0)
            {
                for(int i = 0,m = bonus.Count; i < m; ++i)
                {
                    player.GiveBonus(bonus[i].ClassId, bonus[i].Amount, "迷宫");
                }
            }
            
            // Logs the purchase with the node id, the current floor and the bought config id sid.
            DA.LogMaze(player.Role, (int)MazeActionType.ShopBuy, 0,id,(int)MazeNodeType.SecretShop,0,0,player.MazeInfo.InStorey,0,sid);
            
            return ResponseUtil.Success;            
        }
    }

    /**
     * 宠物 
     * {
     *      "1":"id" 	        //迷宫节点id
     * }
     */
    public class CMD_MAZE_PUB_POINT : RoleCommand
    {
        public override ushort GetMsgID() => 9508;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");            
            var id = args.QueryString("id");
            int idInt = int.Parse(id);
            if(!player.MazeInfo.CheckCanClick(idInt))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var node = player.MazeNodeContainer.GetNode(id);
            if (node == null|| node.NodeState == 4 || node.NodeType != 5)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }

            // Unlike the shop there is no toggle: every valid call makes this node current and
            // sets state 1, even if it was current already.
            player.MazeInfo.InNode = idInt;
            node.NodeState = 1;
            
            return ResponseUtil.Success;            
        }
    }

    /**
     * 宠物 领取
     * {
     *      "1":"id" 	        //迷宫节点id
     * }
     */
    public class CMD_MAZE_PUB_GET : RoleCommand
    {
        public override ushort GetMsgID() => 9509;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            var id = args.QueryInt("id");
            if(!player.MazeInfo.CheckCanClick(id))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var node = player.MazeNodeContainer.GetNode(id);
            if (node == null|| node.NodeState == 4 || node.NodeType != 5)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }

            // index selects one of three pets offered on the current floor.
            int index = args.QueryInt("index");
            if(index < 0 || index >= 3)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // UnitData is keyed by a 1-based block number, three per floor. Floor 2 with index 1
            // gives (2-1)*3+1+1 = 5, so floor 1 uses keys 1 to 3, floor 2 uses 4 to 6 and floor 3
            // uses 7 to 9.
            var blockIndex = (player.MazeInfo.InStorey - 1) * 3 + index + 1;
            var data = player.MazeInfo.UnitData.QueryData(blockIndex.ToString());
            if(data == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int vid = data.QueryInt("id");

            var pconfig = UnitConfigCategory.Instance.Get(vid);
            if(pconfig == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // AddSpecialUnit writes the new unit's id into uid. That id is used to fetch the unit
            // and apply the maze's pub level and awaken values; the type check skips them if the
            // unit found is not a maze pet.
            long uid = 0;
            player.AddSpecialUnit(ref uid, vid, "迷宫", (int)UnitType.MazePet, 1, player.MazeInfo.PubQulity);
            var unit = player.GetUnit(uid);
            if (unit != null && unit.Type == (int)UnitType.MazePet)
            {
                unit.Level = player.MazeInfo.PubLevel;
                unit.Awaken = player.MazeInfo.PubAwakenLevel;
            }
            // State 4 closes the node, so the type and state check above refuses a second claim at
            // it.
            node.NodeState = 4;
            
            DA.LogMaze(player.Role, (int)MazeActionType.PetGet, 0,id,(int)MazeNodeType.Pub,0,0,player.MazeInfo.InStorey,0,0, vid);
            
            return ResponseUtil.Success;            
        }
    }    

    /**
     * 关卡奖励
     * {
     * } 
     */
    public class CMD_MAZE_STOREY_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 9510;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            // SetBonusFlags marks the current floor as rewarded; CMD_MAZE_NEXT and the assistant's
            // progress count both read that mark through GetBonusFlags.
            if(!player.MazeInfo.CheckStoreyReward())
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            player.MazeInfo.SetBonusFlags(player.MazeInfo.InStorey);

            // Each claimed floor adds 1 to the MazeAssist activity progress and to the Maze task
            // record. The assistant command adds the floors still left in one step.
            var activity = player.Role.GetActivity((int)ActivityType.MazeAssist);
            if(activity != null)
            {
                activity.ProgValue += 1;
            }
            player.Role.AddTaskRecord((int)TaskType.Maze,1);

            // Reward config kind 4 holds the floor completion bonus for each floor number. What is
            // given is also added to RewardData, which the assistant command subtracts from its
            // totals.
            var bonus = MazeRewardConfigCategory.Instance.GetConfig(4, player.MazeInfo.InStorey)?.GetBonusInfos();
            if(bonus != null)
            {
                for(int i = 0,m = bonus.Count; i < m; ++i)
                {
                    player.Role.GiveBonus(bonus[i], "迷宫");
                }
                player.MazeInfo.AddRewardData(bonus);
            }
            DA.LogMaze(player.Role, (int)MazeActionType.StoreyReward, 0,0,0,0,0,0);
            // After the reward of floor 3, the last floor, the node map is cleared and replaced by
            // a single boss node with id 11, which becomes the current node. Battle counters and
            // BoxCount are reset to 0 and BattleProb is set to 3.
            if(player.MazeInfo.InStorey == 3)
            {
                player.MazeNodeContainer.Clear();
                player.MazeInfo.InNode = 11;
                player.MazeInfo.BattleCount1 = 0;
                player.MazeInfo.BattleCount2 = 0;
                player.MazeInfo.BattleProb = 3;
                player.MazeInfo.BoxCount = 0;

                player.MazeNodeContainer.New("11",new DData(){
                    {"t",(int)MazeNodeType.Boss},
                    {"s",1}                    
                });                  

                // The boss node gets battle level 3, which CMD_MAZE_BATTLE maps to the Boss reward
                // type on a win.
                var node = player.MazeNodeContainer.GetNode(player.MazeInfo.InNode);
                node.BattleLevel= 3;

                DA.LogMaze(player.Role, (int)MazeActionType.BattleStart, node.BattleLevel, 11, (int)MazeNodeType.Boss,0,0,player.MazeInfo.InStorey);
            }
            return ResponseUtil.Success;            
        }
    }     

    /**
     * 进入下一关
     * {
     * } 
     */
    public class CMD_MAZE_NEXT : RoleCommand
    {
        public override ushort GetMsgID() => 9511;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            // The current floor's reward must already be claimed. Floor 3 has no next floor; past
            // it, the storey reward command sets up the boss node instead.
            if(!player.MazeInfo.GetBonusFlags(player.MazeInfo.InStorey))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if(player.MazeInfo.InStorey == 3)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // InStorey is raised before RefreshNodes runs, so RefreshNodes sees the new floor
            // number.
            player.MazeInfo.InStorey = player.MazeInfo.InStorey + 1;
            player.MazeInfo.RefreshNodes();

            DA.LogMaze(player.Role, (int)MazeActionType.Next, 0,0,0,0,0,player.MazeInfo.InStorey);            
            
            return ResponseUtil.Success;            
        }
    }  

    /**
     * 选择遗物
     * {
     * } 
     */
    public class CMD_MAZE_SELECT_REMAINS : RoleCommand
    {
        public override ushort GetMsgID() => 9512;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            // Works on the current node, which must be a battle node in Finish or Close state.
            var node = player.MazeNodeContainer.GetNode(player.MazeInfo.InNode);
            if(node.NodeType != (int)MazeNodeType.Battle)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if(node.NodeState != (int)MazeNodeState.Finish&& node.NodeState != (int)MazeNodeState.Close)
            {
                return ResponseUtil.CommonError("Data_Error");
            }                  

            int index = args.QueryInt("index");
            // The remains on offer are listed per node, by the current node id.
            var list = player.MazeInfo.GetRemainsList(player.MazeInfo.InNode);
            if(list == null || index < 0 || index >= list.Count)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // The node leaves Finish and Close at once, so the state check above refuses a second
            // pick from the same node. This holds even when the chosen remains has no config or is
            // already owned.
            node.NodeState = (int)MazeNodeState.Unchanged; //state
            var remainsConfig = MazeRemainsConfigCategory.Instance.Get(list[index]);
            if(remainsConfig != null && !player.MazeInfo.Remains.Contains(remainsConfig.Id))
            {
                player.MazeInfo.Remains.Add(remainsConfig.Id);
                // Add changes the list in place, and the self-assignment runs the property setter.
                // The same pattern is used for WinCureRemains, DieData and PlayerData.
                player.MazeInfo.Remains = player.MazeInfo.Remains; //save

                DA.LogMaze(player.Role, (int)MazeActionType.SelectRemains, 0, player.MazeInfo.InNode,node.NodeType,0,remainsConfig.Id,player.MazeInfo.InStorey);                
                
                // WinCureRemains is the list CMD_MAZE_BATTLE reads after a win to heal surviving
                // heroes. Every new remains is added, but only those whose Achieve is Cure have an
                // effect there.
                if(!player.MazeInfo.WinCureRemains.Contains(remainsConfig.Id))
                {
                    player.MazeInfo.WinCureRemains.Add(remainsConfig.Id);
                    player.MazeInfo.WinCureRemains = player.MazeInfo.WinCureRemains; //save
                }
            }
            return ResponseUtil.Success;            
        }
    }  

    /**
     * 选择遗物节点指向
     * {
     *      "1":"id" 	        //迷宫节点id
     * }
     */
    public class CMD_MAZE_SELECT_REMAINS_POINT : RoleCommand
    {
        public override ushort GetMsgID() => 9513;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");    
            var id = args.QueryInt("id");
            if(!player.MazeInfo.CheckCanClick(id))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var node = player.MazeNodeContainer.GetNode(id);
            // Only a closed battle node can be targeted. It becomes current without any change of
            // state, so CMD_MAZE_SELECT_REMAINS can then pick from its list.
            if (node == null|| node.NodeState != (int)MazeNodeState.Close || node.NodeType != (int)MazeNodeType.Battle)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }

            player.MazeInfo.InNode = id;
            
            return ResponseUtil.Success;            
        }
    }       

    /**
     * AI战斗胜利，领取奖励
     * {
     * } 
     */
    public class CMD_MAZE_ASSISTANT : RoleCommand
    {
        public override ushort GetMsgID() => 9516;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // This command has no time-over check. It needs the maze unlocked, MaxPower of at
            // least MazeAssistant[0], and a maze clear count of at least MazeAssistant[1].
            bool isCheck = player.IsUnlock((int)FunctionType.Maze) 
            && player.MaxPower >= CommonConfig.MazeAssistant[0]
            && player.Role.GetTaskRecord((int)TaskType.MazeClearCount)>=CommonConfig.MazeAssistant[1];

            if(!isCheck)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            bool isWin = false;
            // If today's day start is at least two days after RefreshTime, the maze data is
            // rebuilt through RefreshDataEx. That case counts as a full win worth 3 task and
            // activity progress. Otherwise the existing run is won automatically, unless IsWin is
            // already set, in which case nothing is given.
            int dayStart = DateMgr.Game.GetDayStartTime();
            if(dayStart >= player.MazeInfo.RefreshTime + 2*DateMgr.DayS)
            {
                player.MazeInfo.RefreshDataEx(player);
                isWin = true;
                player.Role.AddTaskRecord((int)TaskType.Maze,3);

                var activity = player.Role.GetActivity((int)ActivityType.MazeAssist);
                if(activity != null)
                {
                    activity.ProgValue += 3;
                }
            }
            else
            {
                isWin = !player.MazeInfo.IsWin;
                if(isWin)
                {
                    // Progress equals the floors not yet credited. On floor 2 with its reward
                    // taken, 4 - 2 - 1 = 1, so only floor 3 counts. On floor 1 with no reward
                    // taken, 4 - 1 - 0 = 3.
                    int count = 4 - player.MazeInfo.InStorey - (player.MazeInfo.GetBonusFlags(player.MazeInfo.InStorey)?1:0);
                    player.Role.AddTaskRecord((int)TaskType.Maze, count);

                    var activity = player.Role.GetActivity((int)ActivityType.MazeAssist);
                    if(activity != null)
                    {
                        activity.ProgValue += count;
                    }
                }
            }

            if(isWin)  //成就
            {
                player.Role.AddTaskRecord((int)TaskType.MazeClearCount,1);
            }
            if(isWin)//通关状态
            {
                player.MazeInfo.IsWin = true;

            //Bonus
                Dictionary<int,int> dct = new Dictionary<int, int>();
                // Per floor, a first count multiplies the kind 2 reward and a second count
                // multiplies the kind 3 reward: 6 and 0 on floor 1, 4 and 2 on floor 2, 2 and 4 on
                // floor 3. The matching NoBattleData values k<floor>_1 and k<floor>_2 are
                // subtracted first. For example, k2_1 = 1 leaves 3 times the floor 2 kind 2
                // reward.
                var storeyCount = (new Dictionary<int, (int,int)>()
                {
                    {1,(6 - player.MazeInfo.NoBattleData.QueryInt("k1_1"),0)},
                    {2,(4 - player.MazeInfo.NoBattleData.QueryInt("k2_1"),2 - player.MazeInfo.NoBattleData.QueryInt("k2_2"))},
                    {3,(2 - player.MazeInfo.NoBattleData.QueryInt("k3_1"),4 - player.MazeInfo.NoBattleData.QueryInt("k3_2"))}
                });

                foreach(var pair in storeyCount)
                {
                    if(pair.Value.Item1 > 0)
                    {
                        var listNormal = MazeRewardConfigCategory.Instance.GetConfig(2, pair.Key)?.GetBonusInfos();
                        foreach(var item in listNormal)
                        {
                            // dct sums amounts per item class id across every reward source before
                            // anything is granted.
                            if(dct.ContainsKey(item.ClassId) == false)   dct.Add(item.ClassId, 0);
                            dct[item.ClassId] += item.Amount * pair.Value.Item1;
                        }
                    }
                    if(pair.Value.Item2 > 0)
                    {
                        var listElite = MazeRewardConfigCategory.Instance.GetConfig(3, pair.Key)?.GetBonusInfos();
                        foreach(var item in listElite)
                        {
                            if(dct.ContainsKey(item.ClassId) == false)   dct.Add(item.ClassId, 0);
                            dct[item.ClassId] += item.Amount*pair.Value.Item2;
                        } 
                    }
                }
                // Each floor also adds its kind 1 reward times 6 and its kind 4 floor reward, and
                // is marked with SetBonusFlags whether or not it was claimed before.
                for(int i = 1; i <= 3; ++i)
                {
                    var listMonster = MazeRewardConfigCategory.Instance.GetConfig(1, i)?.GetBonusInfos();//怪物击杀
                    foreach(var item in listMonster)
                    {
                        if(dct.ContainsKey(item.ClassId) == false)   dct.Add(item.ClassId, 0);
                        dct[item.ClassId] += item.Amount*6;
                    }
                    player.MazeInfo.SetBonusFlags(i);
                    var listLevel = MazeRewardConfigCategory.Instance.GetConfig(4, i)?.GetBonusInfos(); //完成关卡
                    foreach(var item in listLevel)
                    {
                        if(dct.ContainsKey(item.ClassId) == false)   dct.Add(item.ClassId, 0);
                        dct[item.ClassId] += item.Amount;
                    }
                }

                // The kind 5 reward, looked up with index 1, is added once for finishing the whole
                // maze.
                var listFinish = MazeRewardConfigCategory.Instance.GetConfig(5, 1)?.GetBonusInfos();//完成迷宫
                foreach(var item in listFinish)
                {
                    if(dct.ContainsKey(item.ClassId) == false)   dct.Add(item.ClassId, 0);
                    dct[item.ClassId] += item.Amount;
                }                

                // RewardData holds what the run already handed out, and its keys are parsed as the
                // class ids used in dct. Those amounts are subtracted so only the difference is
                // given. For example, a total of 100 of one class with 30 recorded leaves 70.
                if(player.MazeInfo.RewardData != null && player.MazeInfo.RewardData.Count > 0)
                {
                    foreach(var item in player.MazeInfo.RewardData)
                    {
                        int lv = int.Parse(item.Key);
                        if(dct.ContainsKey(lv))
                        {
                            dct[lv] -= (int)item.Value;
                        }                        
                    }
                }                

                List<BonusInfo> list = new List<BonusInfo>();
                foreach(var pair in dct)
                {
                    // Totals of zero or below, which occur when earlier rewards already covered a
                    // class, are dropped.
                    if(pair.Value > 0)
                    {
                        list.Add(BonusInfo.Build(pair.Key, pair.Value));
                        player.Role.GiveBonus(pair.Key, pair.Value, "迷宫");
                    }
                }
                // The newly granted items are also added to RewardData, and the response carries
                // the role's exported bonus.
                player.MazeInfo.AddRewardData(list);
                var response = new DData();
                var bdata = player.Role.ExportBonus();
                response.Set("bonus", bdata);

                return response;
            }
            else
            {
                return ResponseUtil.Success;                
            }
        }
    } 

    /**
     * 战斗开始
     * {
     * }
     */
    public class CMD_MAZE_BATTLE_START : RoleCommand
    {
        public override ushort GetMsgID() => 9517;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");    

            // The current node must be Active and must be a battle or boss node. Jump and
            // settlement repeat the same check.
            var node = player.MazeNodeContainer.GetNode(player.MazeInfo.InNode);
            if (node == null|| node.NodeState != (int)MazeNodeState.Active)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }
            if(node.NodeType != (int)MazeNodeType.Battle && node.NodeType != (int)MazeNodeType.Boss)
            {
                return ResponseUtil.CommonError("Data_Error");
            }          
            DData response = new DData();
            // A fresh id serves as the battle seed. It is returned to the client and stored with
            // the Maze battle, where CMD_MAZE_BATTLE_JUMP compares against it.
            long seed = IdGenerater.GenerateId();
            response.Set("seed",seed); 

            BattleType battleType = BattleType.Maze;
            player.AddBattle(battleType,seed,TeamType.MazeAssist);                

            // teamcache comes from the player's stored team data. eteamcache is the EnemyData that
            // settlement stores after a lost fight and clears after a win.
            DData fills = new DData();
            var playerData = player.MazeInfo.BuildPlayerData();
            if(playerData != null)
            {
                fills.SetData("teamcache",playerData);               
            }
            if(player.MazeInfo.EnemyData != null)
            {
                fills.SetData("eteamcache",player.MazeInfo.EnemyData);                
            }

            player.AddBattleFills(battleType,fills);
            return response;
        }       
    } 

    /**
     * 跳过战斗
     * {
     *      "seed":"seed" 	        //战斗种子
     * }
     */
    public class CMD_MAZE_BATTLE_JUMP : RoleCommand
    {
        public override ushort GetMsgID() => 9518;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            var node = player.MazeNodeContainer.GetNode(player.MazeInfo.InNode);
            if (node == null|| node.NodeState != (int)MazeNodeState.Active)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }
            if(node.NodeType != (int)MazeNodeType.Battle && node.NodeType != (int)MazeNodeType.Boss)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The seed must equal the one stored by CMD_MAZE_BATTLE_START for the Maze battle.
            long battleSeed = args.QueryLong("seed", 0);
            // args, with id, mbuff and ebuff added, is what StartJumpBattle receives.
            args.Set("id", node.Index);
            if(battleSeed != player.GetBattleSeed(BattleType.Maze))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }
            // Unlike settlement, this does not use up a BattleBuffCount charge.
            if(player.MazeInfo.BattleBuffCount > 0)
            {
                args.Set("mbuff",true);
            }
            if(player.MazeInfo.GetBoolean("p28", false))
            {
                args.Set("ebuff",true);
            }
            DData response = new DData();
            var error = await BattleHelper.StartJumpBattle(BattleType.Maze, player, args, response);
            if(error != null)  
                return error;
            return response;
        }         
    } 

    /**
     * 战斗结算
     * {
     * }
     */
    public class CMD_MAZE_BATTLE : RoleCommand
    {
        public override ushort GetMsgID() => 9502;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if(player.MazeInfo.CheckTimeOver())
                return ResponseUtil.CommonError("MazeTimeOver");     
            var node = player.MazeNodeContainer.GetNode(player.MazeInfo.InNode);
            if (node == null|| node.NodeState != (int)MazeNodeState.Active)
            {
                return ResponseUtil.CommonError("Data_Error");              
            }
            if(node.NodeType != (int)MazeNodeType.Battle && node.NodeType != (int)MazeNodeType.Boss)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            DData response = new DData();
            // One battle buff charge is spent on each settlement that gets past the node checks,
            // whether the fight is won or lost.
            if(player.MazeInfo.BattleBuffCount > 0)
            {
                args.Set("mbuff",true);
                --player.MazeInfo.BattleBuffCount;                
            }
            if(player.MazeInfo.GetBoolean("p28", false))
            {
                args.Set("ebuff",true);
            }
            // A stored battle result is used if there is one; otherwise QueryBattleAuto computes
            // it, and an error result from it is returned as a Maze battle error.
            DData data = player.GetBattleDb(BattleType.Maze);
            if (data == null)
            {
                data = await BattleHelper.QueryBattleAuto(BattleType.Maze, player, args, BattleCheckKind.Default );
                if(data != null && !ErrType.IsSuccess(data))
                {
                    return player.CommonError(BattleType.Maze, data);
                }
            }
            // The Maze battle is removed before the result is applied, so its seed no longer
            // matches a later jump.
            player.RemoveBattle(BattleType.Maze);
            bool isWin = data.QueryBoolean("iswin");
            DA.LogMaze(player.Role,(int)MazeActionType.BattleSettle, node.BattleLevel,
            player.MazeInfo.InNode,node.NodeType,isWin?1:0,0,player.MazeInfo.InStorey);

            if(isWin)
            {
                // On a win the p28 flag, which adds ebuff to later fights, is cleared and the
                // node's match team is removed.
                player.MazeInfo.SetBoolean("p28",false);
                MathTeamSystem.Remove(SingleComponent<MatchTeamComponent>.Instance, node.TeamIndex);

                //战斗节点state
                node.NodeState = node.NodeType == (int)MazeNodeType.Boss?(int)MazeNodeState.Unchanged:(int)MazeNodeState.Finish;
                                
                //奖励
                if(node.BattleLevel == 1)
                {
                    ++player.MazeInfo.BattleCount1;
                }
                else if(node.BattleLevel == 2)
                {
                    ++player.MazeInfo.BattleCount2;
                }
                // Level 1 maps to the Normal reward type, level 3 to Boss, and any other level,
                // level 2 included, to Elite. The lookup uses the current floor, and only levels 1
                // and 2 raise the battle counters above.
                int storeyType = node.BattleLevel == 1 ?(int)MazeRewardType.Normal:(int)MazeRewardType.Elite;
                if(node.BattleLevel == 3)
                    storeyType = (int)MazeRewardType.Boss;

                var blist = MazeRewardConfigCategory.Instance.GetConfig(storeyType, player.MazeInfo.InStorey)?.GetBonusInfos();
                if(blist != null)
                { 
                    for(int i = 0; i < blist.Count; ++i) 
                    {
                        player.Role.GiveBonus(blist[i], "迷宫");
                    }
  
                    var rdata = player.Role.ExportBonus();
                    response.Set("bonus", rdata);
                    
                    player.MazeInfo.AddRewardData(blist);
                }  

                // After a win EnemyData is cleared. After a loss it holds the enemy end state,
                // which CMD_MAZE_BATTLE_START sends as eteamcache.
                player.MazeInfo.EnemyData = null; //清除AI数据

                // A boss win ends the maze: IsWin is set, the clear count rises, and the base
                // match team is removed.
                if(node.NodeType == (int)MazeNodeType.Boss)
                {
                    //成就 
                    player.MazeInfo.IsWin = true;
                    player.Role.AddTaskRecord((int)TaskType.MazeClearCount,1);
                    MathTeamSystem.Remove(SingleComponent<MatchTeamComponent>.Instance, player.MazeInfo.BaseTeamIndex);
                }
                // After each win only the first remains node still in Default state, in container
                // order, becomes Active.
                foreach(var item in player.MazeNodeContainer.Values)
                {
                    var nodeItem = item as MazeNodeEns;
                    if(nodeItem.NodeType == (int)MazeNodeType.Remains && nodeItem.NodeState == (int)MazeNodeState.Default)
                    {
                        nodeItem.NodeState = (int)MazeNodeState.Active;
                        break;
                    }
                }
            }
            else
            {
                player.MazeInfo.EnemyData = data.QueryData("fill")?.QueryData("eteamcacheEnd");
            }
            //回写队伍状态
            var team = player.GetTeam(TeamType.MazeAssist);
            // teamcacheEnd maps unit ids, as strings, to slot data. The ShapeSkillRecord entry is
            // copied back without processing. Keys that do not parse, or that name a missing or
            // non-hero unit, are skipped and not written back.
            var dshp = data.QueryData("fill")?.QueryData("teamcacheEnd");
            if(dshp != null)
            {
                foreach(var pair in dshp)
                {
                    var dslot = pair.Value as DData;
                    if("ShapeSkillRecord" != pair.Key)
                    {
                        if(!long.TryParse(pair.Key, out long uid))
                        {
                            continue;
                        }
                        var unit = player.GetUnit(uid);
                        if(unit == null || !unit.IsHero())
                        {
                            continue;
                        }
                        Fix64 p = dslot.QueryFix64("HpP");
                        int hp = dslot.QueryInt("Hp");
                        // A hero at 0 HP or less has its team slot stored in DieData, unless that
                        // slot is 0, and is marked down in the MazeAssist team.
                        bool ifDown = hp <= 0;
                        if(ifDown)
                        {
                            if(team != null && unit != null)
                            {
                                //死亡数据
                                int idx = team.GetSlot(unit.IID);
                                if(idx != 0) 
                                {
                                    player.MazeInfo.DieData.Set(unit.IID.ToString(), idx);
                                    player.MazeInfo.DieData = player.MazeInfo.DieData;
                                }
                                team.UnitDown(unit);
                            }
                        }
                        else if(isWin)
                        {
                            //治愈遗留
                            if(player.MazeInfo.WinCureRemains != null)
                            {
                                // Each Cure remains adds AttrValue[0] percent of max HP, capped at
                                // full, and skips heroes whose HpP is zero. For example, HpP 0.5
                                // with AttrValue[0] of 20 gives 0.7, so MaxHp 1000 sets Hp to 700.
                                foreach(var itemId in player.MazeInfo.WinCureRemains)
                                {
                                    var rconfig = MazeRemainsConfigCategory.Instance.Get(itemId);
                                    if(rconfig != null && rconfig.Achieve == (int)MazeRemainsType.Cure && p != Fix64.Zero)
                                    {
                                        p = p + (rconfig.AttrValue[0]/100f);
                                        if(p >= Fix64.One)
                                            p = Fix64.One;
                                        dslot.SetInt("Hp",(dslot.QueryInt("MaxHp") * p).int_value);
                                        dslot.Set("HpP",p);                                                
                                    }
                                }                                
                            }                       
                        }
                    }
                    // Each entry not skipped above, dead or alive, replaces the stored PlayerData
                    // entry under the same key.
                    player.MazeInfo.PlayerData.Set(pair.Key,dslot);
                }  
                player.MazeInfo.PlayerData = player.MazeInfo.PlayerData; //save
            }         
            return response;
        }
    }        
}
