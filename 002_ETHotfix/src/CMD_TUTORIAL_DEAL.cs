/*
 * Applies the rewards or unit changes of a tutorial step chosen by the "key" argument, after
 * checking that TutorialMgr knows the key. Explore, ArkLab, Study and HeroSpirit are one-time
 * grants guarded by Tutorial records 1 to 4, and each sets its record after the grant. Narcissus
 * and NarcissusLeave act on the first hero-type unit with unit id 13009: the first passes it to
 * the team's UnitUp, the second removes it. Keys that pass validation but have no case fall
 * through the switch and return an empty response.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TUTORIAL_DEAL : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_TUTORIAL_DEAL; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData resDB = new DData();
            string key = args.QueryString("key");
            // A GetTypeKey result of 0 marks a key TutorialMgr does not know; it is rejected just
            // like an empty key.
            if (string.IsNullOrEmpty(key) || TutorialMgr.Instance.GetTypeKey(key) == 0)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            switch (key)
            {
                case "Explore":
                    {
                        // Tutorial record 1 makes the Explore grant one-time. A repeat request
                        // changes nothing and still returns the empty response.
                        if (!player.HasRecord(RecordType.Tutorial, 1))
                        {
                            {
                                // Rewards go to the Explore container. A role with no Explore
                                // object gets none of them, but the record below is still set.
                                var explore = player.Role.Explore;
                                if (explore != null)
                                {
                                    // 寻宝秘籍
                                    explore.AddReward((int)RewardType.STUDY_POINT, 20000);
                                    // 增加[深渊指示灯]碎片
                                    explore.AddReward((int)RewardType.ExploreTutorial, 0);
                                    // 积分
                                    explore.AddReward((int)RewardType.STORY_POINT, 15000);
                                    // 钻石
                                    explore.AddReward((int)RewardType.DIAMOND, 10);

                                    // Each configured item id is added with amount 1, and a null
                                    // list adds nothing.
                                    var exploreItems = CommonConfig.ExploreTutorialItems;
                                    if (exploreItems != null)
                                    {
                                        foreach (var item in exploreItems)
                                        {
                                            explore.AddReward(item, 1);
                                        }
                                    }
                                    // Sync runs once, after all of the rewards above are added.
                                    explore.SyncItems();
                                }
                            }
                            player.SetRecord(RecordType.Tutorial, 1);
                        }
                    }
                    break;
                case "Narcissus":
                    {
                        // Looks up every owned unit with unit id 13009; only the first one whose
                        // Type is Hero is used.
                        var idList = player.GetUnitList(13009);
                        if (idList != null)
                        {
                            for (int i = 0; i < idList.Count; i++)
                            {
                                var unit = player.GetUnit(idList[i]);
                                if (unit != null && unit.Type == (int)UnitType.Hero)
                                {
                                    // The team is fetched only for the matching unit; the loop
                                    // breaks right after, so this happens at most once.
                                    var teamEns = player.Role.GetTeam();

#pragma warning disable CS4014
                                    // UnitUp is started without awaiting (hence the warning
                                    // suppression), so the response can go out before it finishes.
                                    teamEns.UnitUp(104, unit);
#pragma warning restore CS4014

                                    break;
                                }
                            }
                        }
                    }
                    break;
                case "NarcissusLeave":
                    {
                        // Same lookup as Narcissus. Only the first hero copy of unit 13009 is
                        // removed, and any others stay.
                        var idList = player.GetUnitList(13009);
                        if (idList != null)
                        {
                            for (int i = 0; i < idList.Count; i++)
                            {
                                var unit = player.GetUnit(idList[i]);
                                if (unit != null && unit.Type == (int)UnitType.Hero)
                                {
                                    player.RemoveUnit(idList[i], "指引");
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case "ArkLab":
                    {
                        if (!player.HasRecord(RecordType.Tutorial, 2))
                        {
                            // Shape config 101 names the item that this step turns into a shape.
                            ShapesConfig shapesConfig = ShapesConfigCategory.Instance.Get(101);
                            if (shapesConfig != null)
                            {
                                var itemNum = player.GetItemNum(shapesConfig.Item);
                                // The item becomes a shape only if the player owns one and ArkLab
                                // is unlocked. Either way the record is set below, so a later call
                                // grants nothing.
                                if (itemNum > 0 && player.IsUnlock(UnlockType.UnlockArkLab))
                                {
                                    player.ShapeContainer.AddItemShape(shapesConfig.Item);
                                    // 消耗掉这个道具
                                    player.CostItem(shapesConfig.Item, 1, "指引");
                                }
                            }

                            player.SetRecord(RecordType.Tutorial, 2);
                        }
                    }
                    break;
                case "Study":
                    {
                        if (!player.HasRecord(RecordType.Tutorial, 3))
                        {
                            var list = CommonConfig.TutorialStudyItems;
                            // TutorialStudyItems is read as flat pairs of reward id and amount.
                            // For example, {5, 100, 7, 2} gives 100 of reward 5 and 2 of reward 7.
                            for (int i = 0; i < list.Length; i += 2)
                            {
                                player.GiveBonus(list[i], list[i+1], "指引", 1);
                            }
                            player.SetRecord(RecordType.Tutorial, 3);
                        }
                    }
                    break;
                case "HeroSpirit":
                    {
                        if (!player.HasRecord(RecordType.Tutorial, 4))
                        {
                            // Same pair layout as Study, guarded by record 4.
                            var list = CommonConfig.HeroSpiritTutorial;
                            for (int i = 0; i < list.Length; i += 2)
                            {
                                player.GiveBonus(list[i], list[i + 1], "指引", 1);
                            }
                            player.SetRecord(RecordType.Tutorial, 4);
                        }
                    }
                    break;
            }
            // Every case, including keys without a case above, returns the same empty response.
            return resDB;
        }
    }
}
