/*
 * Builds and rewards the God Fall mode for a role. QuickTeam rebuilds the two core teams, then a
 * support team with two reserve teams. It fills their slots from GetPoints, and each later team
 * excludes the unit ids already taken by the teams before it in its chain. It then copies the
 * player's default skill and collection slots into the God Fall skill groups and fills unlocked
 * extra slots from the best-scored remaining skills. TryDoExpireBonus gathers unclaimed daily-task
 * and rank rewards into one mail, marking each claimed as it goes. GetService, IsJoin and
 * CanExpireBonus pick the hosting service and check season timing, and JoinAreaGodFall sends the
 * join request through a GodFallServiceProxy.
 */
using ETModel;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    public static class GodFallInfoExtension
    {
        #region 神之陨落阵容
        /// <summary>
        /// 神之陨落快速配置阵容、技能与收集技能
        /// </summary>
        public static void QuickTeam(this GodFallInfo self, bool must = false)
        {
            Role role = self.Domain;
            Player player = self.Domain.Player;
            //已手动调整过或不用快速配置
            if (self.InitTeam && !must)
            {
                return;
            }

            // Teams are rebuilt before skills and collections, and InitTeam is set only after all
            // six steps finish, so a later call without must skips the whole setup.
            RefreshTeamGroup1(role);
            RefreshTeamGroup2(role);
            QuickSkillGroup1(player);
            QuickSkillGroup2(player);
            QuickCollectionGroup1(player);
            QuickCollectionGroup2(player);
            // Marks setup as done so later calls return early unless must is true; must = true
            // drops and recreates these teams, replacing whatever was in them.
            self.InitTeam = true;
        }
        #region 队伍相关
        /// <summary>
        /// 刷新核心阵容
        /// </summary>
        static void RefreshTeamGroup1(Role role)
        {
            // An existing team is dropped and created again rather than edited, so both branches
            // end with a freshly created team under this group id before QuickTeam fills it.
            TeamEns ens1 = role.GetTeam((int)TeamGroupType.GodFallTeamGroup1);
            if (ens1 == null)
            {
                ens1 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1);
            }
            else
            {
                role.Teams.Drop((int)TeamGroupType.GodFallTeamGroup1);
                ens1 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1);
            }
            // The first core team picks from all units (null exclusion); its unit ids are then
            // excluded when filling the second core team, so the two draw from different
            // candidates.
            ens1.QuickTeam(TeamType.ModGodFall, GetPoints(role, null));
            var lastUnitIds = ens1.GetUnitIds();

            TeamEns ens2 = role.GetTeam((int)TeamGroupType.GodFallTeamGroup2);
            if (ens2 == null)
            {
                ens2 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup2);
            }
            else
            {
                role.Teams.Drop((int)TeamGroupType.GodFallTeamGroup2);
                ens2 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup2);
            }
            ens2.QuickTeam(TeamType.ModGodFall, GetPoints(role, lastUnitIds));
        }

        /// <summary>
        /// Builds the support team and its two reserve teams in order. excludeList grows after each
        /// team, so reserve 1 avoids the support team's units and reserve 2 avoids both. The
        /// support team itself is filled with no exclusion, so it may share units with the core
        /// teams.
        /// </summary>
        static void RefreshTeamGroup2(Role role)
        {
            TeamEns ens1 = role.GetTeam((int)TeamGroupType.GodFallTeamGroup1Sup);
            if (ens1 == null)
            {
                ens1 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1Sup);
            }
            else
            {
                role.Teams.Drop((int)TeamGroupType.GodFallTeamGroup1Sup);
                ens1 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1Sup);
            }
            ens1.QuickTeam(TeamType.ModGodFall, GetPoints(role, null));
            List<int> excludeList = new List<int>();
            excludeList.AddRange(ens1.GetUnitIds());

            //替留1
            TeamEns ens2 = role.GetTeam((int)TeamGroupType.GodFallTeamGroup1Rel1);
            if (ens2 == null)
            {
                ens2 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1Rel1);
            }
            else
            {
                role.Teams.Drop((int)TeamGroupType.GodFallTeamGroup1Rel1);
                ens2 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1Rel1);
            }
            ens2.QuickTeam(TeamType.ModGodFall, GetPoints(role, excludeList));
            excludeList.AddRange(ens2.GetUnitIds());

            //替留2
            TeamEns ens3 = role.GetTeam((int)TeamGroupType.GodFallTeamGroup1Rel2);
            if (ens3 == null)
            {
                ens3 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1Rel2);
            }
            else
            {
                role.Teams.Drop((int)TeamGroupType.GodFallTeamGroup1Rel2);
                ens3 = role.Teams.Create((int)TeamGroupType.GodFallTeamGroup1Rel2);
            }
            ens3.QuickTeam(TeamType.ModGodFall, GetPoints(role, excludeList));
        }

        /// <summary>
        /// Maps each unit slot config id to a unit instance id, with 0 meaning an empty slot. Slots
        /// 201, 301, 302 and 304 take the first charger, army, turret and armor candidate. Slots
        /// 105, 106 and 501 are always 0, slots 10000 and 202 are left out of the map, and every
        /// other slot takes the next guard hero in list order. E.g. guards [a, b] and three such
        /// slots in config order give a, b, then 0.
        /// </summary>
        private static Dictionary<int, long> GetPoints(Role role, IEnumerable<int> excludeList)
        {
            List<long> heroIIds = role.UnitContainer.GetHighLevelHeroIIDs(UnitType.Guard, excludeList, null);
            List<long> chargerIIDs = role.UnitContainer.GetHighLevelHeroIIDs(UnitType.Charger, excludeList, null);
            List<long> armyIIDs = role.UnitContainer.GetPartIIDs(UnitType.Army, excludeList, null, true);
            List<long> turretIIDs = role.UnitContainer.GetPartIIDs(UnitType.Turret, excludeList, null, true);
            List<long> armorIIDs = role.UnitContainer.GetPartIIDs(UnitType.Armor, excludeList, null, true);
            Dictionary<int, long> dict = new Dictionary<int, long>();
            var configs = UnitSlotConfigCategory.Instance.GetAll();
            // tmp indexes the next unused guard hero and advances only when one is assigned, so
            // each guard fills at most one slot.
            int tmp = 0;
            for (int i = 0; i < configs.Length; i++)
            {
                UnitSlotConfig config = configs[i] as UnitSlotConfig;
                if (config.Id == 10000 || config.Id == 202)
                {
                    continue;
                }
                if (config.Id == 105 || config.Id == 106 || config.Id == 501)
                {
                    dict.Add(config.Id, 0);
                }
                else if (config.Id == 201)
                {
                    dict.Add(config.Id, chargerIIDs.Count > 0 ? chargerIIDs[0] : 0);
                }
                else if (config.Id == 301)
                {
                    dict.Add(config.Id, armyIIDs.Count > 0 ? armyIIDs[0] : 0);
                }
                else if (config.Id == 302)
                {
                    dict.Add(config.Id, turretIIDs.Count > 0 ? turretIIDs[0] : 0);
                }
                else if (config.Id == 304)
                {
                    dict.Add(config.Id, armorIIDs.Count > 0 ? armorIIDs[0] : 0);
                }
                else
                {
                    dict.Add(config.Id, heroIIds.Count > tmp ? heroIIds[tmp++] : 0);
                }
            }
            return dict;
        }
        #endregion
        #region 技能相关
        /// <summary>
        /// Copies the default skill slots (group 0) into GodFallGroup1 slot by slot. Then it places
        /// up to the unlocked shape slot count of learned shape skills into GodFallGroup1Bak. A
        /// skill qualifies only if it is not already a default slot, and candidates are placed in
        /// the order SortQ gives by GetShapeSkillScore.
        /// </summary>
        static void QuickSkillGroup1(Player player)
        {
            /*
             * 默认按默认技能，技能升级排序选择技能与技能槽匹配组装
             */
            var slotSkill = player.GetSkillSlots(0);
            if (slotSkill != null)
            {
                for (int i = 0; i < slotSkill.Count; i++)
                {
                    player.SetSlotSkill(i, slotSkill[i], (int)SkillGroupTag.GodFallGroup1);
                }
            }
            // unlockShapeSlot caps how many shape skills are placed; a value of 0 or less skips
            // the whole shape step.
            int unlockShapeSlot = player.GetShapeUnlockSlot();
            if (unlockShapeSlot > 0)
            {
                List<ShapesConfig> configs = new List<ShapesConfig>();
                var all = ShapesConfigCategory.Instance.GetAll();
                foreach (var item in all)
                {
                    var v = item as ShapesConfig;
                    var config = v as ShapesConfig;
                    // Shapes with no skill (0 or below), skills the player has not learned (level
                    // 0 or below) and skills already in a default slot are all skipped, so a
                    // slotted skill is not offered again.
                    if (config.Skill <= 0)
                    {
                        continue;
                    }
                    if (player.GetShapeSkillLevel(config.Skill) <= 0)
                    {
                        continue;
                    }
                    if (slotSkill.Contains(config.Skill))
                    {
                        continue;
                    }
                    configs.Add(config);
                }
                configs.SortQ(a => GetShapeSkillScore(a, player));
                // Fills slots 0 up to unlockShapeSlot - 1 in sorted order and stops early when
                // candidates run out; e.g. 3 unlocked slots and 2 candidates set slots 0 and 1
                // only.
                for (int i = 0; i < unlockShapeSlot; i++)
                {
                    if (i >= configs.Count)
                    {
                        break;
                    }
                    var config = configs[i];
                    player.SetSlotSkill(i, config.Skill, (int)SkillGroupTag.GodFallGroup1Bak);
                }
            }
        }
        /// <summary>
        /// Same default-slot copy as QuickSkillGroup1 but into GodFallGroup2, followed by two shape
        /// passes: the first fills GodFallGroup1Rel1, the second fills GodFallGroup1Rel2 from what
        /// the first left over.
        /// </summary>
        static void QuickSkillGroup2(Player player)
        {
            var slotSkill = player.GetSkillSlots(0);
            if (slotSkill != null)
            {
                for (int i = 0; i < slotSkill.Count; i++)
                {
                    player.SetSlotSkill(i, slotSkill[i], (int)SkillGroupTag.GodFallGroup2);
                }
            }
            int unlockShapeSlot = player.GetShapeUnlockSlot();
            if (unlockShapeSlot > 0)
            {

                List<ShapesConfig> configs = new List<ShapesConfig>();
                var all = ShapesConfigCategory.Instance.GetAll();
                foreach (var item in all)
                {
                    var v = item as ShapesConfig;
                    var config = v as ShapesConfig;
                    if (config.Skill <= 0)
                    {
                        continue;
                    }
                    if (player.GetShapeSkillLevel(config.Skill) <= 0)
                    {
                        continue;
                    }
                    if (slotSkill.Contains(config.Skill))
                    {
                        continue;
                    }
                    configs.Add(config);
                }
                configs.SortQ(a => GetShapeSkillScore(a, player));
                for (int i = 0; i < unlockShapeSlot; i++)
                {
                    if (i >= configs.Count)
                    {
                        break;
                    }
                    var config = configs[i];
                    player.SetSlotSkill(i, config.Skill, (int)SkillGroupTag.GodFallGroup1Rel1);
                    // Each placed skill is added to slotSkill so the second pass below skips it;
                    // skills not placed in the first pass stay eligible for the second.
                    slotSkill.Add(config.Skill);
                }

                // The candidate list is rebuilt from every shape config rather than trimmed,
                // applying the same filters with the larger exclusion list.
                configs.Clear();
                foreach (var item in all)
                {
                    var v = item as ShapesConfig;
                    var config = v as ShapesConfig;
                    if (config.Skill <= 0)
                    {
                        continue;
                    }
                    if (player.GetShapeSkillLevel(config.Skill) <= 0)
                    {
                        continue;
                    }
                    if (slotSkill.Contains(config.Skill))
                    {
                        continue;
                    }
                    configs.Add(config);
                }
                configs.SortQ(a => GetShapeSkillScore(a, player));
                for (int i = 0; i < unlockShapeSlot; i++)
                {
                    if (i >= configs.Count)
                    {
                        break;
                    }
                    var config = configs[i];
                    player.SetSlotSkill(i, config.Skill, (int)SkillGroupTag.GodFallGroup1Rel2);
                }
            }
        }

        /// <summary>
        /// The calls put config.Sort at bit offset 0 with width 7 and the skill level at offset 7
        /// with width 20, so in the packed value the level outweighs Sort, and Sort only separates
        /// equal levels.
        /// </summary>
        static ulong GetShapeSkillScore(ShapesConfig config, Player player)
        {
            ulong sort = 0;
            sort.SetSortValueBits(0, 7, config.Sort);
            sort.SetSortValueBits(7, 20, player.GetShapeSkillLevel(config.Skill));
            return sort;
        }
        #endregion
        #region 收集相关
        /// <summary>
        /// Collection version of QuickSkillGroup1: default collection slots go to GodFallGroup1,
        /// then up to GetCollectUnlockSlot skills go to GodFallGroup1Bak. A group's skill is a
        /// candidate only if the group has at least one star, the skill level is above 0, and it is
        /// not already a default slot.
        /// </summary>
        static void QuickCollectionGroup1(Player player)
        {
            var slotSkill = player.GetCollectionSkills(0);
            if (slotSkill != null)
            {
                for (int i = 0; i < slotSkill.Count; i++)
                {
                    player.SetCollectionSkill(i, slotSkill[i], (int)SkillGroupTag.GodFallGroup1);
                }
            }
            int unlockShapeSlot = player.GetCollectUnlockSlot();
            if (unlockShapeSlot > 0)
            {

                // Holds skill ids rather than configs, since GetCollectionSkillScore scores by
                // skill id.
                List<int> configs = new List<int>();
                foreach (var item in CollectionGroupConfigCategory.Instance.Values)
                {
                    if (player.GetCollectionGroupStar(item.Id) <= 0)
                    {
                        continue;
                    }
                    if (player.GetCollectionSkillLevel(item.Skill) <= 0)
                    {
                        continue;
                    }
                    if (slotSkill.Contains(item.Skill))
                    {
                        continue;
                    }

                    configs.Add(item.Skill);
                }
                configs.SortQ(a => GetCollectionSkillScore(a, player));
                for (int i = 0; i < unlockShapeSlot; i++)
                {
                    if (i >= configs.Count)
                    {
                        break;
                    }
                    int config = configs[i];
                    player.SetCollectionSkill(i, config, (int)SkillGroupTag.GodFallGroup1Bak);
                }
            }
        }
        /// <summary>
        /// Collection version of QuickSkillGroup2: default slots go to GodFallGroup2, the first
        /// pass to GodFallGroup1Rel1, and the second pass to GodFallGroup1Rel2.
        /// </summary>
        static void QuickCollectionGroup2(Player player)
        {
            var slotSkill = player.GetCollectionSkills(0);
            if (slotSkill != null)
            {
                for (int i = 0; i < slotSkill.Count; i++)
                {
                    player.SetCollectionSkill(i, slotSkill[i], (int)SkillGroupTag.GodFallGroup2);
                }
            }
            int unlockShapeSlot = player.GetCollectUnlockSlot();
            if (unlockShapeSlot > 0)
            {
                List<int> configs = new List<int>();
                foreach (var item in CollectionGroupConfigCategory.Instance.Values)
                {
                    if (player.GetCollectionGroupStar(item.Id) <= 0)
                    {
                        continue;
                    }
                    if (player.GetCollectionSkillLevel(item.Skill) <= 0)
                    {
                        continue;
                    }
                    if (slotSkill.Contains(item.Skill))
                    {
                        continue;
                    }

                    configs.Add(item.Skill);
                }
                configs.SortQ(a => GetCollectionSkillScore(a, player));
                for (int i = 0; i < unlockShapeSlot; i++)
                {
                    if (i >= configs.Count)
                    {
                        break;
                    }
                    int config = configs[i];
                    player.SetCollectionSkill(i, config, (int)SkillGroupTag.GodFallGroup1Rel1);
                    // Recording each placed skill keeps the second pass from placing it again
                    // under GodFallGroup1Rel2.
                    slotSkill.Add(config);
                }

                // The candidates are rebuilt from all collection groups, now excluding the skills
                // placed in the first pass.
                configs.Clear();
                foreach (var item in CollectionGroupConfigCategory.Instance.Values)
                {
                    if (player.GetCollectionGroupStar(item.Id) <= 0)
                    {
                        continue;
                    }
                    if (player.GetCollectionSkillLevel(item.Skill) <= 0)
                    {
                        continue;
                    }
                    if (slotSkill.Contains(item.Skill))
                    {
                        continue;
                    }
                    configs.Add(item.Skill);
                }
                configs.SortQ(a => GetCollectionSkillScore(a, player));
                for (int i = 0; i < unlockShapeSlot; i++)
                {
                    if (i >= configs.Count)
                    {
                        break;
                    }
                    int config = configs[i];
                    player.SetCollectionSkill(i, config, (int)SkillGroupTag.GodFallGroup1Rel2);
                }
            }
        }

        /// <summary>
        /// Puts the skill id at bit offset 0 with width 30 and the collection skill level at offset
        /// 40, so the level outweighs the id in the packed value and the id only separates equal
        /// levels.
        /// </summary>
        static ulong GetCollectionSkillScore(int skill, Player player)
        {
            ulong sort = 0;
            sort.SetSortValueBits(0, 30, skill);
            sort.SetSortValueBits(40, 20, player.GetCollectionSkillLevel(skill), true);
            return sort;
        }
        #endregion
        #endregion

        /// <summary>
        /// 加入区域神之陨落
        /// </summary>
        public static void JoinAreaGodFall(this Player player)
        {
            // The service id is taken with useRole false, so the area service from config is used
            // even if the role already stores a Service; a missing proxy ends the action without
            // joining.
            player.SendAction(async r =>
            {
                GodFallServiceProxy proxy = PlayServiceSystem.GetHandler<GodFallServiceProxy>(SingleComponent<PlayServiceComponent>.Instance
                    , r.GodFallInfo.GetService(false));
                if (proxy == null)
                {
                    return;
                }
                await proxy.JoinArea(r);
            }, "GodFallJoin");
        }
        /// <summary>
        /// Collects every earned but unclaimed daily-task and rank reward into one bonus and mails
        /// it. Each reward is marked claimed (SetDailyReward, SetRankReward) while it is collected,
        /// before the mail is posted.
        /// </summary>
        public static void TryDoExpireBonus(this GodFallInfo self)
        {
            int battleCount = self.BattleCount;
            int winCount = self.WinCount;
            BonusInfos bonus = BonusInfos.Create();
            //每日奖励
            foreach (GodFallDailyTaskConfig item in GodFallDailyTaskConfigCategory.Instance.Values)
            {
                //已完成
                if (self.IsDailyReward(item.Id))
                {
                    continue;
                }
                //战斗次数不满足
                if (item.TaskType == 0)
                {
                    // TaskType 0 compares the battle count and TaskType 1 the win count against
                    // NeedValue; tasks of any other type are not granted here.
                    if (battleCount < item.NeedValue)
                    {
                        continue;
                    }
                    bonus.Add(item.GetBonusInfos());
                    self.SetDailyReward(item.Id);
                }
                else if (item.TaskType == 1)
                {
                    //胜利次数不满足
                    if (winCount < item.NeedValue)
                    {
                        continue;
                    }
                    bonus.Add(item.GetBonusInfos());
                    self.SetDailyReward(item.Id);
                }
            }

            // Rank rewards run from lastRankId up to the rank reached by MaxScore, inclusive; e.g.
            // lastRankId 3 and maxRankId 5 grant ranks 3, 4 and 5, and a lastRankId above
            // maxRankId grants none.
            GodFallRankConfig rankConfig = GodFallRankConfigCategory.Instance.GetConfig(self.MaxScore);
            int maxRankId = rankConfig.Id;
            int lastRankId = self.FirstUnRankReward(GodFallRankConfigCategory.Instance.MaxId, 1);
            //排名奖励
            for (int i = lastRankId; i <= maxRankId; i++)
            {
                GodFallRankConfig item = GodFallRankConfigCategory.Instance.Get(i);
                // Ids with no config are skipped, so gaps in rank ids do not stop the loop.
                if (item != null)
                {
                    self.SetRankReward(item.Id);
                    int[] itemIds = item.ReachIds;
                    int[] itemNums = item.ReachNums;
                    // ReachIds and ReachNums are read as parallel arrays; each item's type is
                    // looked up so the bonus stores type, count and id together.
                    for (int j = 0, len = itemIds.Length; j < len; j++)
                    {
                        bonus.Add(ItemConfigCategory.Instance.GetItemType(itemIds[j]), itemNums[j], itemIds[j]);
                    }
                }
            }

            // No mail is posted when nothing was earned.
            if (bonus.IsEmpty)
            {
                return;
            }

            // The mail goes to the role's Guid, stamped with the current game time as its send
            // time.
            MailComponentSystem.Post(Mail.Personal.Create(Mail_GodFalExpireBonusTitle, Mail_GodFallExpireBonusContent)
                .SetAttach(bonus.Export(), "神之陨落", false).SetSendTime(DateMgr.Game.Now),
                self.Domain.Guid);
        }

        /// <summary>
        /// Returns the role's stored Service when useRole is true and it is positive. Otherwise it
        /// derives the service from this server's DistId, the cross-server main dist id (0 when
        /// none is configured) and the world, which defaults to GameWorld.I.
        /// </summary>
        public static int GetService(this GodFallInfo self, bool useRole = true, World world = null)
        {
            int serv = 0;
            if (useRole)
            {
                serv = self.Service;
            }
            if (serv > 0)
            {
                return serv;
            }
            if (world == null)
            {
                world = GameWorld.I;
            }
            int distId = App.DistId;
            int mainDistId = App.Config.CrossServer.MainDistConfig?.DistId ?? 0;
            return AreaGodFallConfig.GetService(distId, mainDistId, world);
        }

        /// <summary>
        /// A role counts as joined only if it has a service and joined at or after the current
        /// season start, so a join from an earlier season reads as not joined.
        /// </summary>
        public static bool IsJoin(this GodFallInfo self)
        {
            long st = AreaGodFallConfig.GetSeasonStartTime();
            return self.Service > 0 && self.JoinTime >= st;
        }

        /// <summary>
        /// Same shape of check as IsJoin, but JoinTime is compared with the season expire-bonus
        /// time instead of the season start.
        /// </summary>
        public static bool CanExpireBonus(this GodFallInfo self)
        {
            long et = AreaGodFallConfig.GetSeasonExpireBonusTime();
            return self.Service > 0 && self.JoinTime >= et;
        }
        /// <summary>
        /// The mail title and body are localized once, when the class is initialized, keyed by the
        /// field names.
        /// </summary>
        private static readonly string Mail_GodFalExpireBonusTitle = Mail.Localize(nameof(Mail_GodFalExpireBonusTitle));
        private static readonly string Mail_GodFallExpireBonusContent = Mail.Localize(nameof(Mail_GodFallExpireBonusContent));

        /// <summary>
        /// Floors the score at 1000, so any stored score below that, including 0, reads as 1000.
        /// </summary>
        public static int GetScore(this GodFallInfo self)
        {
            return System.Math.Max(1000, self.Score);
        }
    }
}
