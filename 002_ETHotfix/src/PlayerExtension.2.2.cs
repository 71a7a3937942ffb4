/*
 * Extension methods on Player and Role that change a player's units, teams, records, rewards and
 * profile for several game features. Some features are checks that return an error: CheckRaceTower
 * returns a DData built by ResponseUtil.CommonError, while HolyItemUpgrade and RollbackHolyItem
 * return an error key. Success is reported as null, or as true with a null key. The collection
 * methods chain together: UpgradeCollection applies attributes through AdditionCollectionAttr and
 * then calls RefreshCollectionGroup, and RefreshRecordRelative goes through UpdateConditionAttr.
 * The equipment methods pair TakeOnEquip with TakeOffEquip, which hands the item to
 * ReturnEquipToBag. GetPlayerBattleTeam uses CheckBattleTeamPower as its single power-tolerance
 * test.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        public static void RefreshRecordPowerChip(this Player self, string attrType, GlobalAttrRequire gaRequire)
        {
        }
        
        /// <summary>
        /// Runs num synthesis rounds. A round consumes parts and charges the cost only when AddPart
        /// returns a nonzero id for the new part at config.NewQulaty. A successful round uses
        /// config.NeedPart copies of the base unit, puts the new unit into every team that holds
        /// the base unit, and charges NeedItemValue once.
        /// </summary>
        public static void PartSyntgesis(this Player self, PartSyntgesisConfig config, int num, long unitIId, TeamEns mainTeam)
        {
            // A missing base unit returns before any part is added or any cost is charged.
            UnitEns baseUnit = self.GetUnit(unitIId);

            if (baseUnit == null)
            {
                return;
            }

            //兵团部件次数，用于添加成就 
            var maxComUp = 0;

            //批量合成
            long newUnitId = 0L;
            for (int i = 0; i < num; i++)
            {
                // A zero id means the round produced nothing; that round then consumes no parts
                // and charges nothing, but later rounds still run.
                newUnitId = AddPart(self, config.UnitId, "组件", config.NewQulaty, 1, 1, 0);

                if(newUnitId != 0)
                {
                    // Counts only successful rounds; the total becomes the PartUpLevel task
                    // progress at the end.
                    maxComUp++;
                    // newUnit is looked up once per round and placed into every team that holds
                    // the base unit.
                    var newUnit = self.GetUnit(newUnitId);
                    // j covers a block of NeedPart indices per round, so each round consumes
                    // exactly NeedPart copies. For example, with NeedPart 3, round 0 uses j 0..2
                    // and round 1 uses j 3..5.
                    for (int j = i * config.NeedPart; j < (i+1) *config.NeedPart; j++)
                    {
                        //替换队伍的部件
                        foreach (TeamEns team in self.TeamContainer.Values)
                        {
                            if (team.HasUnit(unitIId))
                            {
                                int slot= team.GetSlotByUnitId(baseUnit.UnitId);
                                // The base unit's slot in that team is given the new unit through
                                // UnitUp.
                                team.UnitUp(slot, newUnit);
                            }
                        }
                        
                        // Each inner step uses one copy of the base unit, and RemoveUnit deletes
                        // its record when exactly zero copies are left.
                        baseUnit.Num -= 1;

                        if (baseUnit.Num == 0)
                        {
                            RemoveUnit(self, baseUnit.IID, "组件", true);//消耗完件数删掉之前的部件
                        }
                    }
                    
                    //合成消耗
                    if (config.NeedItemValue > 0)
                    {
                        // Gold and diamond go through their own spend methods, and any other
                        // NumericType is charged as an item. The cost is paid per successful
                        // round, so three successes cost 3 × NeedItemValue.
                        switch (config.NeedItem)
                        {
                            case NumericType.Gold:
                                self.UseGold(config.NeedItemValue, "组件");
                                break;
                            case NumericType.Diamond:
                                self.UseDiamond(config.NeedItemValue, "组件");
                                break;
                            default:
                                self.CostItem(config.NeedItem, config.NeedItemValue, "组件");
                                break;
                        }
                    }
                }
            }
            
            //记录
            if (newUnitId !=0)
            {
                // newUnitId holds the id from the last round only, so the log is written only when
                // that final round produced a unit.
                var newUnit = self.GetUnit(newUnitId);
                int unitType = 1;
                // Maps the config unit type to the log code: Army 1, Turret 2, Armor 3, and
                // anything else 1.
                switch ((UnitType)newUnit.Config().UnitType)
                {
                    case UnitType.Army:
                        unitType = 1;
                        break;
                    case UnitType.Turret:
                        unitType = 2;
                        break;
                    case UnitType.Armor:
                        unitType = 3;
                        break;
                    default:
                        unitType = 1;
                        break;
                }
                // The log receives num, the requested round count, not the number of rounds that
                // succeeded.
                DA.LogPart(self.Role, 2, unitType, config.UnitId, newUnitId.ToString(), num);
            }
            //添加部件升级次数，用于成就
            self.Role.AddTaskRecord((int) TaskProcessType.PartUpLevel, maxComUp);
        }
        
        #region 指挥官手册

        /// <summary>
        /// Completes a handbook entry. The id is stored as the handbook level, then each reward
        /// step runs only when its config value is set: slot animation unlock, unit grant, box
        /// bonus and system unlock.
        /// </summary>
        public static async ETTask FinishHandBook(this Player player, int id)
        {
            // An unknown id returns without touching the profile.
            HandBookDataConfig config = HandBookDataConfigCategory.Instance.Get(id);
            if (config == null)
            {
                return;
            }
            // The level is recorded before any reward is granted.
            player.Profile.HandBookLevel = id;
            int animId =(int) config.AnimId;
            
            // A zero unit id or unlock kind skips the matching step below.
            int unitid = UnitConfigCategory.GetChannelPartId(config.AddUnit);
            int unlockId = (int) config.UnlockKind;
            
            if (animId != 0)
            {
                // The slot unlock runs only when the slot is still locked, so finishing the same
                // entry again does not unlock it twice.
                if (!player.Profile.IsSlotUnlock(animId))
                {
                    //槽位动效获得的时候，发到服务器的数据是动效id，解锁special，动效不赠送.
                    PlayerProfileSystem.SetSlotUnlock(player.Role,UnitSlotConfigCategory.Instance.Get(animId));
                    // After the new unlock, the profile's slot unlock state is checked again.
                    PlayerProfileSystem.CheckSlotUnlock(player.Profile);
                }
            }
            if (unitid != 0)
            {
                player.AddUnit(unitid, "指挥官手册", 1);
            }

            // For a box reward, Value2[0] is passed as the bonus id and Value2[1] as the amount.
            if (config.RewordType2 == (int) HandBookResourceType.Box)
            {
                player.GiveBonus(config.Value2[0], config.Value2[1], "指挥官手册");
            }
            
            if (unlockId != 0)
            {
                // The system unlock is awaited last, after the synchronous rewards.
                await player.UnlockSystem(unlockId);
            }
        }

        #endregion

        #region 邮件
        /// <summary>
        /// Posts the configured mails tied to an unlock type, checking each mail's unlock value
        /// against the player.
        /// </summary>
        public static void CheckMails(this Player self, UnlockType unlockType)
        {
            List<MailConfig> list = MailConfigCategory.Instance.GetUnlockMails((int) unlockType);
            if (list == null)
            {
                return;
            }
            
            string tips = null;
            // Mails are handled in list order, and the loop stops at the first one whose unlock
            // value the player does not meet. Entries after that are not checked in this call.
            for (int i = 0; i < list.Count; i++)
            {
                var cfg = list[i];
                if (!SingleComponent<UnlockHelper>.Instance.CheckUnlock(self,unlockType,cfg.UnlockValue, ref tips))
                {
                    break;
                }
                // A mail is posted only when SetRecord for its id on MailReceive returns true.
                if (self.SetRecord(RecordType.MailReceive, cfg.Id, true))
                {
                    //收到邮件
                    MailComponentSystem.Post(Mail.Personal.Import(cfg.Export()),self.Guid);
                }
            }
        }
        #endregion

        #region 巅峰争霸
        #endregion

        #region 队伍
        /// <summary>
        /// Returns a team whose power is close to the target. It tries the player's attack team,
        /// then the temp team, then a random in-range attack team of another zone player. If none
        /// fits, it returns the player's attack team with a TeamPlus factor that scales it toward
        /// the target.
        /// </summary>
        public static async ETTask<DData> GetPlayerBattleTeam(this Player player, long power = 0)
        {
            // A power of 0 means the player's own MaxPower is the target.
            if (power == 0)
                power = player.MaxPower;
            //任务误差范围
            long offset = Math.Clamp((long)(power * 0.1f), 10000, 300000);
            // offset is 10% of power, clamped to 10000..300000. For example, power 500000 gives
            // 50000, power 50000 gives 10000, and power 5000000 gives 300000.
            DData teamDb = null;

            // The own teams are tried only when the target is within offset of MaxPower. With the
            // default power the difference is 0, so they are always tried.
            if (UnityEngine.Mathf.Abs((float)(player.MaxPower - power)) <= offset) //自己
            {
                teamDb = player.GetTeamDb(TeamType.Attack);
                if (CheckBattleTeamPower(teamDb, power, offset)) //当前队伍
                {
                    return teamDb;
                }
                else
                {
                    var tempTeamDb = player.GetTeamDb(TeamType.Tempt);
                    if (CheckBattleTeamPower(tempTeamDb, power, offset)) //临时队伍
                    {
                        return tempTeamDb;
                    }
                }
            }

            //其他玩家队伍
            DData playerTeam = null;
            // The search window [power − offset, power + offset] matches the tolerance that
            // CheckBattleTeamPower applies afterwards.
            long minPower = power - offset;
            long maxPower = power + offset;
            List<RankRecord> playerList = await SingleComponent<PlayerComponent>.Instance
                    .QueryZonePlayersByPower(minPower, maxPower, player.Guid);
            if (playerList != null)
            {
                // Shuffling makes the choice random among qualifying players instead of following
                // the query order.
                playerList.SortRandom();
                for (int i = 0; i < playerList.Count; i++)
                {
                    var playerData = playerList[i];
                    // The requesting player's own record is skipped.
                    if (playerData.Guid == player.Guid)
                        continue;
                    // Attack teams are fetched one at a time. The loop stops at the first team
                    // whose computed power is also within offset.
                    var otherTeam = await Api.Player.GetTeamAsync(playerData.Guid, TeamType.Attack);
                    if (CheckBattleTeamPower(otherTeam, power, offset))
                    {
                        playerTeam = otherTeam;
                        break;
                    }
                }
            }

            if (playerTeam != null)
            {
                return playerTeam;
            }

            //自动调整队伍系数
            if (teamDb == null)
            {
                // teamDb is still null here when the own-team branch was skipped.
                teamDb = player.GetTeamDb(TeamType.Attack);
            }

            // plus is target ÷ current team power. For example, a target of 120000 against a team
            // of 100000 gives 1.2, which is applied under the TeamPlus key.
            long tempTeamPower =TeamData.GetTempTeamPower(teamDb);
            Fix64 plus = (Fix64)(power * 1.0f / tempTeamPower);
            DDataHelper.PlusFix64(teamDb, "TeamPlus", plus);

            return teamDb;
        }
        
        /// <summary>
        /// Returns true when the team's computed power is within offset of power, inclusive, and
        /// false for a null team. For example, team 95000 against power 100000 gives a diff of
        /// 5000, which passes the default offset of 10000.
        /// </summary>
        public static bool CheckBattleTeamPower(DData teamDb, long power, long offset = 10000)
        {
            if (teamDb == null)
            {
                return false;
            }

            long teamPower = TeamData.GetTempTeamPower(teamDb);
            long diff = Math.Abs(teamPower - power);

            if (diff <= offset)
            {
                return true;
            }

            return false;
        }
        #endregion
        
        #region 乱斗
        #endregion
        #region 教学关
        #endregion
        #region 势力塔
        /// <summary>
        /// Validates a race tower challenge. It returns the CommonError DData for the first failed
        /// check, or null when the challenge may start. The checks run in order: feature unlocked,
        /// race open, weekday open, level order, level not finished, tries left, team present.
        /// </summary>
        public static DData CheckRaceTower(Player player, int level, int race)
        {
            if (!player.IsUnlock(UnlockType.RaceTower))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            if (!CommonConfig.RaceTowerOpenRaces.Contains(race))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            
            int weekday = DateMgr.Game.GetDayOfWeek();
            // The tower is open only on the weekdays configured for this race.
            var openDays = CommonHelper.Instance.GetRaceTowerOpenDay(race);
            bool isOpen = openDays.Contains(weekday);
            if (!isOpen)
            {
                return ResponseUtil.CommonError("RaceTower_Over");
            }
            
            // Only the floor after the recorded pass is accepted; with pass 4, only level 5 is
            // allowed.
            var pass = player.GetRecord((int)RecordType.RaceTower, race);
            int checkLevel = pass + 1;
            if (level != checkLevel)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            // The level type is shifted by 1000 per race. Race 1 uses the base RaceTower value and
            // race 3 adds 2000; BalanceRaceTower uses the same shift for bonuses.
            var isPass = SingleComponent<LevelHelper>.Instance.IsFinishLv((int)LevelType.RaceTower + 1000 * (race - 1), level);
            if (isPass)
            {
                return ResponseUtil.CommonError("RaceTower_Finish");
            }
            
            var role = player.Role;
            // A remaining-try count of zero or below rejects the challenge.
            int totalNum = role.GetRaceTowerLeftTimes(race);
            if (totalNum <= 0)
            {
                return ResponseUtil.CommonError("RaceTower_Floor");
            }

            var type = TeamType.RaceTower;
            // The challenge needs a team of type RaceTower.
            var team = role.GetTeam(type);
            if (team == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return null;
        }
        
        /// <summary>
        /// Settles a race tower battle and always returns an empty DData. A win inserts the rank,
        /// grants the level bonus, adjusts the same-day floor count and stores the pass. Win or
        /// loss, it updates the daily and weekly counters and the attempt count.
        /// </summary>
        public static async ETTask<DData> BalanceRaceTower(this Player player, bool isWin, int race, int level)
        {
            var role = player.Role;
            var response = new DData();
            if (isWin)
            {
                // isSameDay has to be read here, before RaceTowerTime is reset to 0 further down.
                // It compares the stored time with today's start.
                bool isSameDay = role.SerProfile.RaceTowerTime == DateMgr.Game.GetDayStartTime();
                // The rank id is 12 + race − 1, so race 1 gives 12 and race 2 gives 13.
                await Api.Rank.TryInsertAsync(role, 12 + race - 1, (long)level, 0, 0);
                
                //发奖
                var bonus = SingleComponent<LevelHelper>.Instance.GetLevelBouns((LevelType)((int)LevelType.RaceTower + 1000 * (race - 1)), level);
                if (bonus != null)
                {
                    player.AddGold(bonus.Gold, "势力塔");
                    player.AddDiamond(bonus.Diamond, "势力塔");
                    player.AddUnitExp(bonus.UnitExp, "势力塔");
                    var items = bonus.GetBonusInfos();
                    player.GiveBonus(items, "势力塔");
                }
                
                //是否为同一天内挑战
                if (isSameDay)
                {
                    // A same-day win adds −1 to this race's RaceTowerFloorNum.
                    player.AddRecord((int) RecordType.RaceTowerFloorNum, race, -1);
                }

                // The won level becomes the pass record, so CheckRaceTower will next accept level
                // + 1.
                player.SetRecord((int) RecordType.RaceTower, race, level);

            }

            // Weekly progress is added only on the day's first attempt, win or loss, because the
            // daily counter goes up right after.
            if (player.GetDailyRecord(RecordType.RaceTowerEveryWeAttackNum) == 0)
            {
                role.AddWeeklyTaskProg((int)WeeklyTaskProcessType2.RaceTower, 1);
            }
            player.AddDailyRecord(RecordType.RaceTowerEveryWeAttackNum, 1);
            
            // RaceTowerTime is reset after isSameDay was read. The attempt is counted for the race
            // whether it was won or lost.
            role.SerProfile.RaceTowerTime = 0;   //清除上次战斗时间
            role.SerProfile.AddRaceTowerTimes(race);
            if (isWin)
            {
                // Only wins update the race's last-win time.
                role.SerProfile.SetLastRaceTowerTime(race, DateMgr.Game.Now);
            }
            
            return response;
        }
        #endregion
        #region 战术演练
        /// <summary>
        /// Builds a trial node's enemy team. HP, skill and holy ratios come from the node for each
        /// trial slot, slot details come from a random robot, and the result is wrapped under the
        /// key "team".
        /// </summary>
        public static DData GetTrialEnemy(Player player, int nodeId, int type, bool reject = true)
        {
            var eventType = (TrialEventType)type;
            var node = player.Trial.CheckFirstExecution(player, nodeId, type);
            DData t = new DData();
            DData ai = player.Trial.GetRandomRobote(nodeId, eventType);

            var slotAI = node as TrialBattleNodeEns;
            t.Add("ActorId", slotAI.ActorId);
            t.Add("NodeId", nodeId);

            List<DData> slotsData = new List<DData>();
            List<DData> slotInfosTemp = new List<DData>();
            List<DData> slotInfos = ai.QueryDataList("SlotInfos");
            // HpP, CdP and HolyP are read at the same index as AllTrialSlot, so they are used as
            // parallel arrays.
            for (int i = 0; i < GlobalConstant.AllTrialSlot.Length; i++) //生成死亡/技能怒气比.
            {
                slotsData.Add(new DData("SlotId", GlobalConstant.AllTrialSlot[i], "HpP", slotAI.HpP[i], "SkillP", slotAI.CdP[i], "HolyP", slotAI.HolyP[i]));
                // With reject on, a slot with HpP above zero keeps the first robot slot info that
                // has the same slot id.
                if (slotAI.HpP[i] > 0 & reject)
                {
                    foreach (var slot in slotInfos)
                    {
                        if (slot.QueryInt("Slot") == GlobalConstant.AllTrialSlot[i])
                        {
                            slotInfosTemp.Add(slot);
                            break;
                        }
                    }
                }
            }

            // Entries with slot 10000, 301, 304 or TurretRoboteSlot are kept whatever their HP,
            // added after the living slots.
            if (reject)//拒绝胜方信息，只保留防御与活着的槽位.
            {
                foreach (var slot in slotInfos)
                {
                    if (slot.QueryInt("Slot") == 10000 || slot.QueryInt("Slot") == 301 || slot.QueryInt("Slot") == GlobalConstant.TurretRoboteSlot || slot.QueryInt("Slot") == 304)
                    {
                        slotInfosTemp.Add(slot);
                    }
                }
                t.Add("SlotInfos", slotInfosTemp);
            }
            else
            {
                // With reject off, every robot slot info is passed through unchanged.
                t.Add("SlotInfos", ai.QueryDataList("SlotInfos"));
            }

            t.Add("SlotsData", slotsData);
            t.Add("Shape", ai.QueryInt("Shape"));
            t.Add("TeamType", ai.QueryInt("TeamType"));
            t.Add("TrialEventType", type);
            t.Add("ConfigId", ai.QueryInt("ConfigId"));
            t.Add("Icon", ai.QueryInt("Icon"));
            // The result has the shape {team: t}.
            DData g = new DData("team", t);
            return g;
        }
        #endregion
        
        #region 收藏品
        public static bool AddCollection(this Player self, int classId, string logFrom, int magicType)
        {
            // Adds exactly one copy through Role.AddCollection and returns its result.
            return self.Role.AddCollection(classId,1, logFrom,magicType);
        }
        
        //增加属性在RoleAttr做
        public static void RefreshRecordRelative(this Player self, GlobalAttrRequire gaRequire)
        {
            // For each collection linked to this requirement, the conditional attributes are
            // refreshed only when the player owns it and it is active.
            Dictionary<int, bool> ids = CollectionConfigCategory.Instance.GetAttrCollections((int)gaRequire);
            if (ids != null)
            {
                var role = self.Role;
                foreach (var id in ids.Keys)
                {
                    var collEns = role.Collections.Get(id);
                    if (collEns != null && collEns.IsActive)
                    {
                        role.UpdateConditionAttr(collEns, gaRequire);
                    }
                }
            }
        }

        /// <summary>
        /// A failed CheckCollection does nothing. Active applies base and fixed attributes with the
        /// Active multiplier. StarUp applies them with the Star multiplier, only for active,
        /// non-Special collections. Both refresh the group level. Any other upgrade type does
        /// nothing.
        /// </summary>
        public static void UpgradeCollection(this Player player ,CollectionEns collection,CollectionUpgrade type)
        {
            if (!collection.CheckCollection(out var cfg))
            {
                return;
            }
            
            switch (type)
            {
                case CollectionUpgrade.Active:
                    collection.AdditionCollectionAttr(cfg,false);
                    player.Role.RefreshCollectionGroup(collection.ID);
                    break;
                case CollectionUpgrade.StarUp:
                    if (!collection.IsActive)
                    {
                        return;
                    }

                    if (cfg.Type == CollectType.Special)
                    {
                        return;
                    }

                    collection.AdditionCollectionAttr(cfg, true);
                    player.Role.RefreshCollectionGroup(collection.ID);
                    break;
            }
        }

        static void AdditionCollectionAttr(this CollectionEns self, CollectionConfig config,bool isUp)
        {
            // isUp selects the Star multiplier type; otherwise the Active type is used.
            int type = isUp ? (int)CollectionMultipleType.Star : (int)CollectionMultipleType.Active;

            self.RefreshNormalAttr(config.BaseAttr, type, false); //增加基础属性
            self.RefreshNormalAttr(config.FixedAttr, type, false); //增加固定星级属性
        }

        /// <summary>
        /// For each Condition-type fixed attribute whose condition matches gaRequire, the achieved
        /// multiple is recomputed and only the increase over the stored level is applied.
        /// </summary>
        static void UpdateConditionAttr(this Role role,CollectionEns collection,GlobalAttrRequire gaRequire)
        {
            CollectionConfig config = CollectionConfigCategory.Instance.Get(collection.ID);
            int length = config.FixedAttr.Length;
            for (int i = 0; i < length; i++)
            {
                var cfg = CollectionAttrConfigCategory.Instance.Get(config.FixedAttr[i]) as CollectionAttrConfig;
                if (cfg.Type == ArtifactAttrType.Condition)
                {
                    var require = CollectionConditionConfigCategory.Instance.GetCollectionCondition(cfg.Cond);
                    if (require == gaRequire)
                    {
                        int times = SingleComponent<GlobalAttrHelper>.Instance.GetMultiply(role, require, cfg.Require, cfg.GetLimit(collection.Star));
                        int lastTime = collection.GetConditionLevel((int) require);
                        // Only an increase is applied. For example, with last 2 and times 5, the
                        // level becomes 5 and Value × 3 is added. Equal or lower multiples change
                        // nothing.
                        if (lastTime < times)
                        {
                            collection.SetConditionLevel((int)require , times);
                            //变化Msg
                            role.AddArtifactMsg(cfg.Cond);
                            // Only attributes recognised as player attributes are refreshed here,
                            // with saving turned off.
                            if (PlayerAttrConfigCategory.Instance.IsPlayerAttr(cfg.Attr))
                            {
                                //圣器属性+(吟唱属性值*（吟唱的次数-上次吟唱的次数）)
                                role.ProfitData.RefreshAttr(cfg.Attr, cfg.Value * (times-lastTime) ,cfg.Item ,"收藏品属性", AttrTag.Collection, false);//不保存，走条件刷新
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region 收藏值
        /// <summary>
        /// Adds value to the profile's collect value, then mirrors the new total into the
        /// CollectDegree record and the Artifact rank.
        /// </summary>
        public static async ETTask AddCollectValue(this Role role,int value)
        {
            role.Profile.CollectValue += value;
            role.Player.AddExtraMessage(ExtraMessageType.PlayerProfile);
            // record holds the new total, not the added amount.
            int record = role.Profile.CollectValue;
            role.Player.SetGlobalAttrRecord(GlobalAttrRequire.CollectDegree,record);
            await Api.Rank.TryInsertAsync(role, (int)RankType.Artifact, record);
        }
        
        /// <summary>
        /// Sets the group level to the lowest star in the group + 1. The level starts from MaxLevel
        /// as the ceiling and is only ever raised.
        /// </summary>
        public static void RefreshCollectionGroup(this Role role,int collection)
        {
            var group = CollectionGroupConfigCategory.Instance.GetGroupByCollection(collection);
            if (group <= 0)
            {
                return;
            }

            var collections = CollectionGroupConfigCategory.Instance.GetCollectionsById(collection);
            // min starts at MaxLevel, so the result is at most MaxLevel + 1. For example, MaxLevel
            // 5 with stars 3, 4 and 6 gives min 3 and a new level of 4.
            int min = CollectionGroupConfigCategory.Instance.Get(group).MaxLevel;

            foreach (int id in collections)
            {
                CollectionEns ens = role.Collections.Get(id);
                if (ens == null || !ens.IsActive)//收藏未开启
                {
                    // Any missing or inactive member gives min −1 and a new level of 0, which the
                    // check below rejects.
                    min = -1;
                    break;
                }
                
                if (ens.Star < min) min = ens.Star;
            }

            int newLv = min + 1;
            int groupLv = role.Profile.GetCollectionGroupLevel(group);

            // The level is only raised, never lowered.
            if (newLv > 0 && newLv > groupLv)
            {
                role.Profile.SetCollectionGroupLevel(group, newLv);
            }
        }
        #endregion
        #region 装备不放背包
        /// <summary>
        /// Puts a bag equip onto a unit. An item already in that equip type's slot is taken off
        /// first. Then a hero equip copy is made from the bag data under a new id, unit and copy
        /// are linked both ways, and one bag copy is consumed.
        /// </summary>
        public static void TakeOnEquip(this Player self, UnitEns unit, EquipEns equip)
        {
            EquipType equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // An id above 0 means the slot is occupied.
            long old = unit.GetEquip(equipType);
            if (old > 0)
            {
                self.TakeOffEquip(old);
            }

            long newIId = IdGenerater.GenerateId();
            HeroEquipEns equips = self.HeroEquips.New(
                        RadixHelper.UID(newIId), equip.GetBagData()) as HeroEquipEns;
            equips.Equiper = unit.IID;
            unit.SetEquip(equipType, equips.IID);
            // The bag copy is consumed after the hero copy has been built from its data.
            self.Equips.CostEquip(equip.IID, 1,"装备穿戴");
            self.AddExtraMessage(ExtraMessageType.Equip, equip.IID);
            DA.LogEquipUp(self,unit,equip,equipType);
        }
        public static void TakeOffEquip(this Player self, long equipIId, bool showBonus = false)
        {
            // An unknown id returns without changes.
            HeroEquipEns equip = self.GetHeroEquip(equipIId);
            if (equip == null)
            {
                return;
            }

            EquipType equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            UnitEns unit = self.GetUnit(equip.Equiper);
            // When the wearer unit is missing, the equip is still returned to the bag.
            if (unit != null)
            {
                unit.SetEquip(equipType, 0);
            }

            equip.Equiper = 0;
            // The equip is returned to the bag while its data is still readable, and only then
            // removed from HeroEquips.
            self.ReturnEquipToBag(equip, showBonus);
            self.HeroEquips.Remove(equip.Index);
            self.AddExtraMessage(ExtraMessageType.Equip, equip.IID);
        }
        public static void ReturnEquipToBag(this Player player, HeroEquipEns equip, bool showBonus)
        {
            // Unaided equips and those of Gold quality or higher are recreated from their full
            // data under a new id. Other equips are added back by class id and lock only.
            if (equip.IsUnaided || equip.GetQuality().IsQualityGreaterOrEqual(Quality.Gold))
            {
                long newIId = IdGenerater.GenerateId();
                player.Role.Equips.New(
                        RadixHelper.UID(newIId), equip.GetBagData());
                if (showBonus)
                {
                    player.Role.Rewards.Add(RewardInfo.CreateEquip(newIId,equip.ClassId,equip.Star,equip.Level));
                }
            }
            else
            {
                var ens = player.Role.AddBagEquip(equip.ClassId, equip.Lock);
                if (showBonus)
                {
                    player.Role.Rewards.Add(ens.IID, equip.ClassId, 1);
                }
            }
        }
        
        public static DData ExportCustomEquip(this Player player, DData data)
        {
            DData retone = new DData();
            // Only equip types present as keys in data appear in the result.
            foreach (var itr in GlobalConstant.EquipTypes)
            {
                string name = itr.ToString();
                var t = ExportCustomEquipEx(data, name);
                if (t != null)
                {
                    retone.SetData(name, t);
                }
            }

            return retone;
        }
        
        /// <summary>
        /// Keeps ClassId, Level as "lv" and Race as "rc". Returns null when the key is absent.
        /// </summary>
        public static DData ExportCustomEquipEx(DData data, string key)
        {
            if (!data.ContainsKey(key))
            {
                return null;
            }

            DData equip = data.QueryData(key);
            DData cfg = new DData();
            cfg.SetInt("ClassId", equip.QueryInt("ClassId"));
            //  强化
            cfg.SetInt("lv", equip.QueryInt("Level"));
            cfg.SetInt("rc", equip.QueryInt("Race"));
            return cfg;
        }
        #endregion

        #region 勋章
        /// <summary>
        /// 部队卸下所有勋章
        /// </summary>
        /// <param name="unitIID">部队IID</param>
        public static void TakeOffAllEmblems(this Player self, long unitIID, bool showBonus = false)
        {
            var unit = self.GetUnit(unitIID);
            if (unit == null)
            {
                return;
            }

            // A slot value of 0 means empty.
            if (unit.EmblemSlot1 > 0)
            {
                self.TakeOffEmblem(unit.EmblemSlot1, unit.IID, showBonus);
            }

            if (unit.EmblemSlot2 > 0)
            {
                self.TakeOffEmblem(unit.EmblemSlot2, unit.IID, showBonus);
            }

            if (unit.EmblemSlot3 > 0)
            {
                // For slots 3 and 4, the unit is also removed from the emblem's Equipers before
                // the shared take-off; slots 1 and 2 skip this step.
                var emblem = self.Emblems.Get(unit.EmblemSlot3); 
                emblem.Equipers.Remove(unit.IID);
                emblem.Equipers = emblem.Equipers; //赋值make dirty
                self.TakeOffEmblem(unit.EmblemSlot3, unit.IID, showBonus);
            }

            if (unit.EmblemSlot4 > 0)
            {
                var emblem = self.Emblems.Get(unit.EmblemSlot4); 
                emblem.Equipers.Remove(unit.IID);
                emblem.Equipers = emblem.Equipers; //赋值make dirty
                self.TakeOffEmblem(unit.EmblemSlot4, unit.IID, showBonus);
            }
        }

        public static void TakeOffEmblem(this Player self, long emblemIId, long unitIID, bool showBonus = false)
        {
            // An unknown emblem id returns without changes.
            EmblemEns equip = self.Emblems.Get(emblemIId);
            if (equip == null)
            {
                return;
            }

            var unit = self.GetUnit(unitIID);
            if (unit != null)
            {
                // The emblem's id in the unit is replaced with 0.
                unit.ReplaceEmblem(equip.IID, 0);
            }
            if (showBonus)
            {
                // The shown reward id is ClassId plus ExtQuality.
                self.Role.Rewards.Add(equip.IID, equip.ClassId + equip.ExtQuality, 1);
            }
            equip.Equiper = 0;
        }

        #endregion
        
         #region 圣物升级相关

        /// <summary>
        /// Raises a holy item to the target level after checking stock for the summed costs. It
        /// returns (true, null) on success or (false, error key).
        /// </summary>
        public static (bool, string) HolyItemUpgrade(this Player player, int unitId, int level)
        {
            var holyItem = player.GetHolyItem(unitId.ToString());
            // The target level must be above the current one.
            if (level <= holyItem.Level)
            {
                return (false, "HolyItem_UnLock");
            }
            
            var maxLv = HolyItemConfigCategory.Instance.GetHolyItemMaxLevelForUnit(holyItem.ID);
            if (holyItem.Level == maxLv)
            {
                return (false, "HolyItem_MaxLevel");
            }

            Dictionary<int, int> costDict = new Dictionary<int, int>();
            Dictionary<int, int> itemDict = new Dictionary<int, int>();

            // Costs are summed from current + 1 up to but not including level. For example,
            // current 2 and target 5 sums the costs of levels 3 and 4.
            for (var i = holyItem.Level + 1; i < level; i++)
            {
                var (items, counts) = HolyItemConfigCategory.Instance.GetUpgradeItemAndCountForLevel(unitId, i);
                for (int j = 0; j < items.Length; j++)
                {
                    int item = items[j];
                    int itemCount = counts[j];
                    // spent is the amount of the item already counted, so stock is checked against
                    // the total need so far, not just one level's cost.
                    costDict.TryGetValue(item, out var spent);
                    if (player.Role.GetItemNum(item) < spent + itemCount)
                    {
                        return (false, "HolyItem_UpgradeItem_Deficiency");
                    }

                    if (costDict.ContainsKey(item))
                    {
                        itemDict[item] -= itemCount;
                        costDict[item] += itemCount;
                    }
                    else
                    {
                        itemDict.Add(item, itemCount);
                        costDict.Add(item, itemCount);
                    }
                }
            }

            // The level is set before the summed costs are charged, with one CostItem call per
            // distinct item.
            player.Role.HolyItems.SetHolyItemLevel(unitId, level);

            foreach (var itr in costDict)
            {
                player.Role.CostItem(itr.Key, itr.Value, "圣物升级");
            }

            return (true, null);
        }

        public static string RollbackHolyItem(this Player player, int unitId, string logFrom = "单位回退")
        {
            var holyItem = player.GetHolyItem(unitId.ToString());
            // A null holy item or level −1 counts as not unlocked.
            if ((holyItem?.Level ?? -1) == -1)
            {
                return "HolyItem_UnLock";
            }
            
            //返还
            var itemDict = HolyItemConfigCategory.Instance.GetRollbackHolyReward(holyItem.Level, unitId);
            // The refund is computed from the current level before the item is removed, then
            // granted item by item.
            player.Role.HolyItems.RemoveHolyItem(unitId);
            foreach (var itr in itemDict)
            {
                player.Role.GiveBonus(itr.Key, itr.Value, logFrom);
            }
            //刷新对象
            var heroes = player.Role.CacheUnits.GetHeroes(unitId);
            // Each cached hero's unit refreshes its holy stats, and null entries are skipped.
            heroes?.ForEach(v =>
            {
                var unit = v?.Unit;
                unit?.RefreshHoly();
            });
            
            DA.LogHolyItemRollback(player,unitId, holyItem.Level);

            // Resonance is refreshed only when it is unlocked and this unit's holy item takes part
            // in it.
            if (player.IsUnlockResonanceHoly() && player.ResonanceInfo.CheckResonanceHolyItem(unitId))
            {
                player.ResonanceInfo.RefreshHolyResonance();
            }
            
            return null;
        }
        #endregion
        
         #region 角标功能

        public static void HornDraw(this Player self, HornType hornType, string name, int drawType, int card, int quality, bool forceSelf = false)
        {
            //必然自己的稀有度  其他看魂匣角标解锁情况．
            var targetType = forceSelf?HornTargetType.Self:HornHelper.GetDrawHornObjectType(card, quality);
            // Self sends the personal purple horn. Dist sends a server horn to players that match
            // the unit quality; if the drawing player does not match, it also gets the personal
            // horn. Other targets send nothing.
            switch (targetType)
            {
                case HornTargetType.Self:
                    self.Horn(HornType.DrawSelfPurple, name, card, drawType);
                    break;
                case HornTargetType.Dist:
                    var unitQuality = UnitConfigCategory.Instance.Get(card).GetUnitQuality();
                    self.ServerHorn(hornType, player => player.MatchHeroDrawHorn(unitQuality), name, card, drawType);
                    if (!self.MatchHeroDrawHorn(unitQuality))
                    {
                        self.Horn(HornType.DrawSelfPurple, name, card, drawType);
                    }
                    break;
            }
        }

        #endregion
    }        
}
