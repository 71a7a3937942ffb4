/*
 * Implements a GM command that resets or repairs one area of player or server state, chosen by the
 * "module" query value. Handle runs on the game server for one player. Most modules clear that
 * player's data and zero its records, then ask CultivateData to recompute the affected attributes
 * and queue an extra message so the client refreshes. Zone-wide modules are forwarded through
 * SendZone and handled in ProcessZone. Area-wide modules reset local play services and then call
 * SendArea so that ProcessArea resets the area side. An unknown module is logged and still reports
 * success.
 */
using ETModel;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace ETHotfix
{
    /// <summary>
    /// The same args object is passed on to the zone and area handlers, so the "module" key chosen
    /// here selects the branch on every server it reaches.
    /// </summary>
    public class repair_data : IGMCommand
    {
        /// <summary>
        /// A null or unlisted module falls to default. Cases that return early hand back a remote
        /// or handler response instead of ResponseUtil.Success.
        /// </summary>
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            string module = args.QueryString("module");
            switch (module)
            {
                case "artifact":
                    // Collection reset is done in ClearCollection, which also rebuilds attributes
                    // and notifies the client.
                    ClearCollection(player);
                    break;
                case "clearhkitems":
                    // Drops item 200811 from the role and removes entry "20081" from the
                    // collections container. It then rebuilds fixed attributes before recomputing
                    // collection attributes, the same order ClearCollection uses.
                    player.Role.DropItem(200811, "修复");
                    ((DContainer)player.Collections).Remove("20081");
                    player.FixPlayerAttrs();
                    player.Role.CultivateData.RefreshCollectAttr();
                    // Message 11 with payload 11 matches the one ClearCollection sends after its
                    // refresh.
                    player.AddExtraMessage(11, 11);
                    break;
                case "mtask":
                    // Sets every main task config level to 0. It then zeroes record 1003 for each
                    // daily task with notify on, and clears record 1004 and the daily active
                    // value.
                    foreach (var mainTasks in TaskMainConfigCategory.Instance.GetAllMainTaskConfig())
                    {
                        player.TaskInfo.SetTaskLevel(mainTasks.Key, 0);
                    }
                    foreach (var dailyTask in TaskPoolConfigCategory.Instance.GetDailyTasks())
                    {
                        player.Role.SetDailyRecord(1003, dailyTask.Key, 0, notify: true);
                    }
                    player.Role.SetDailyRecord(1004, 0);
                    player.Role.Daily.Active = 0;
                    break;
                case "explore":
                    player.Role.ExploreClear();
                    break;
                case "ark":
                    // Every team is pointed at shape 100, which is the only shape left in
                    // ShapeContainer after Clear and AddShape, so teams reference only a shape
                    // that is still present.
                    foreach (TeamEns team in player.Role.Teams.Values)
                    {
                        team.Shape = 100;
                    }
                    player.Profile.ArtisanLevel = 1;
                    player.Profile.SkillSlotsData = new DData();
                    player.Role.ShapeContainer.Clear();
                    player.Role.ShapeContainer.AddShape(100);
                    player.Role.SetTaskRecord(1035, 0);
                    player.Role.SetRecord(1050, 1);
                    player.Figure.Shape = 100;
                    // Fetter levels are zeroed for every configured key before the two refresh
                    // calls, so the recomputed attributes see the reset levels.
                    foreach (int key in ShapeFetterConfigCategory.Instance.Keys)
                    {
                        player.Profile.SetShapeFetterLevel(key, 0);
                    }
                    player.Role.CultivateData.RefreshShapeFetter();
                    player.Role.CultivateData.RefreshShapesAttr();
                    break;
                case "adventure":
                    ClearAdventure(player);
                    break;
                case "question":
                    // Clears flags 7 and 16, and removes record 1057 outright instead of setting
                    // it to a value.
                    player.SetRecord(7, false);
                    player.RemoveRecord(1057);
                    player.SetRecord(16, false);
                    break;
                case "figure":
                    // Grants the head icon of each hero whose icon id is positive, but only when
                    // the player has record 1509. That check gives the same answer on every pass,
                    // so without the record no icon is granted.
                    List<int> heroIds = UnitConfigCategory.Instance.GetAllHero();
                    foreach (int heroId in heroIds)
                    {
                        int icon = FigureItemConfigCategory.Instance.GetUnitIcon(heroId);
                        if (icon > 0 && player.HasRecord(1509))
                        {
                            player.Profile.SetGotHeadIcon(icon);
                        }
                    }
                    break;
                case "lode":
                    foreach (LodeEns lodeEns in player.Lodes.Values)
                    {
                        lodeEns.Clear();
                    }
                    break;
                case "thrones":
                    player.Thrones.Clear();
                    break;
                case "trial":
                    // Trial data is rebuilt through RefreshData, with the owning player passed in.
                    player.Trial.RefreshData(player);
                    break;
                case "powerchip":
                    // Clearing power chips is followed by an engine attribute refresh and message
                    // 11 with 27L, the same pair the refreshengine case sends.
                    player.PowerChip.Clear();
                    player.Role.CultivateData.RefreshEngineAttr();
                    player.AddExtraMessage(11, 27L);
                    break;
                case "zodiac":
                    player.Zodiac.Clear();
                    player.Role.CultivateData.RefreshZodiacAttr();
                    player.AddExtraMessage(11, 18);
                    break;
                case "heropicture":
                    // For each hero, record 1527 is zeroed, plus record 1529 when the unit type is
                    // Charger or 1528 otherwise. For example, a Charger hero clears 1527 and 1529
                    // at its id and leaves 1528 untouched.
                    foreach (int heroId in UnitConfigCategory.Instance.GetAllHero())
                    {
                        var unit = UnitConfigCategory.Instance.Get(heroId);
                        int record = unit.UnitType == UnitType.Charger ? 1529 : 1528;
                        player.SetRecord(1527, heroId, 0);
                        player.SetRecord(record, heroId, 0);
                    }
                    player.Role.CultivateData.RefreshPictureAttr();
                    player.AddExtraMessage(11, 22L);
                    break;
                case "originaltar":
                    // The attribute refresh runs on the cleared altar. Afterwards the node from
                    // GetMapNodeKey(1, 11) is switched back on, so the altar restarts with that
                    // one node set.
                    player.Role.OriginAltarInfo.Clear();
                    player.Role.CultivateData.RefreshOriginAltarAttr();
                    int nodeKey = OriginAltarMapConfigCategory.Instance.GetMapNodeKey(1, 11);
                    player.Role.OriginAltarInfo.SetNode(nodeKey, true);
                    player.AddExtraMessage(11, 49);
                    break;
                case "refreshengine":
                    // Crystals are reset up to EngineLevelConfigCategory.MaxId before the engine
                    // level drops to 0 and attributes are recomputed.
                    player.Profile.ResetEngineCrystal(EngineLevelConfigCategory.Instance.MaxId);
                    player.Profile.EngineLevel = 0;
                    player.Role.CultivateData.RefreshEngineAttr();
                    player.AddExtraMessage(11, 27L);
                    break;
                case "profitdata":
                    // Both profitdata and playerattr end in FixPlayerAttrs; playerattr reaches it
                    // through ReCalcPlayerAttrs.
                    player.FixPlayerAttrs();
                    break;
                case "playerattr":
                    ReCalcPlayerAttrs(player);
                    break;
                case "exercise":
                    // Clears the reward flag of every exercise reward config and the SetExercise
                    // flag of every exercise data config, each keyed by the config's Id.
                    foreach (var  exerciseReward in ExerciseRewardConfigCategory.Instance.Values)
                    {
                        player.Profile.SetExerciseReward(exerciseReward.Id, false);
                    }
                    foreach (var exerciseData in ExerciseDataConfigCategory.Instance.Values)
                    {
                        player.Profile.SetExercise(exerciseData.Id, false);
                    }
                    break;
                case "dailysign":
                    // Activity 14 is read as ActivityDailySign. Its bonus and VIP bonus flags are
                    // cleared at index 1 and its loop and daily counters go to 0. ProgValue is set
                    // one past Times, so Times 3 gives ProgValue 4.
                    ActivityDailySign dailySign = player.Role.GetActivity<ActivityDailySign>(14);
                    Activity.BonusFlag.Clear(dailySign, 1);
                    Activity.VipBonusFlag.Clear(dailySign, 1);
                    dailySign.Loops = 0;
                    dailySign.DailyTimes = 0;
                    dailySign.ProgValue = dailySign.Times + 1;
                    break;
                case "draw":
                    // Clears flag 507 at indexes 0 to 3, several single flags and records, and
                    // every DrawInfo counter listed, so the draw state starts again from zero
                    // counts.
                    player.SetRecord(507, 0, false);
                    player.SetRecord(507, 1, false);
                    player.SetRecord(507, 2, false);
                    player.SetRecord(507, 3, false);
                    player.SetRecord(10, false);
                    player.SetRecord(15, false);
                    player.DrawInfo.TotalNormalTimes = 0;
                    player.DrawInfo.TotalNormalDiamondTimes = 0;
                    player.DrawInfo.TotalNormalTokenTimes = 0;
                    player.DrawInfo.GuardNormalTimes = 0;
                    player.DrawInfo.OrangeSSSNormalTimes = 0;
                    player.DrawInfo.DimmingNormalTimes = 0;
                    player.SetRecord(1004, 0);
                    player.SetRecord(1005, 0);
                    player.SetRecord(13, false);
                    player.SetRecord(22, false);
                    player.SetRecord(23, false);
                    player.DrawInfo.TotalRaceTimes = 0;
                    player.SetRecord(11, false);
                    player.SetRecord(12, false);
                    player.SetRecord(1078, 0);
                    player.SetRecord(1085, 0);
                    break;
                case "castlepeakreset":
                    // castlepeakreset and castlepeakclear call the same Reset and differ only in
                    // the boolean passed.
                    CastlePeakSystem.Reset(SingleComponent<CastlePeakComponent>.Instance, false);
                    break;
                case "castlepeakclear":
                    CastlePeakSystem.Reset(SingleComponent<CastlePeakComponent>.Instance, true);
                    break;
                case "ladderrest":
                    // ResetLadder is awaited, so the response is sent only after the ladder has
                    // been rebuilt and the player reloaded.
                    await ResetLadder(player);
                    break;
                case "areatrain":
                    // Resets the local play service for the train config first. It then forwards
                    // the same args to area 11, whose ProcessArea performs the area-side reset,
                    // and returns that area's reply in place of Success.
                    await PlayServiceSystem.ResetAsync(SingleComponent<PlayServiceComponent>.Instance, AreaTrainConfig.AreaTrainService);
                    DData response2 = await DebugComponentSystem.SendArea(DebugComponent.Instance, 11, "repair_data", args);
                    return response2;
                case "areatrainrole":
                    // Role-level counterpart of areatrain: clears only this player's camp info and
                    // touches no service.
                    player.CastleTrainCampInfo.Clear();
                    break;
                case "areagodfall":
                    await PlayServiceSystem.ResetAsync(SingleComponent<PlayServiceComponent>.Instance, AreaGodFallConfig.AreaGodFallService);
                    // The same AreaGodFallService value is used for the reset and as the list of
                    // area keys. Each key gets its own awaited SendArea, so areas reset one after
                    // another. Their replies are discarded and Success is returned.
                    foreach (int key in AreaGodFallConfig.AreaGodFallService)
                    {
                        await DebugComponentSystem.SendArea(DebugComponent.Instance, key, "repair_data", args);
                    }
                    break;
                case "areagodfallrole":
                    // Role-level counterpart of areagodfall: clears only this player's god-fall
                    // info.
                    player.Role.GodFallInfo.Clear();
                    break;
                case "horn":
                    GameWorldSystem.ClearPassTohne(GameWorld.I);
                    break;
                case "emblem":
                    // Equipped emblems are first detached from their units by replacing them with
                    // IID 0. This must happen before Clear, because Clear removes the Equiper data
                    // needed to find each unit, and units would keep references to deleted
                    // emblems.
                    foreach (EmblemEns emblem in player.Role.Emblems.Values)
                    {
                        if (emblem.IsEquip)
                        {
                            player.Role.GetUnit(emblem.Equiper).ReplaceEmblem(emblem.IID, 0L);
                        }
                    }
                    player.Role.Emblems.Clear();
                    break;
                case "homeguard":
                    // Level, endless progress and endless reward are zeroed. BattleNum is set to 5
                    // and slots start as empty data.
                    player.HomeGuardInfo.Level = 0;
                    player.HomeGuardInfo.EndlessLevel = 0;
                    player.HomeGuardInfo.BattleNum = 5;
                    player.HomeGuardInfo.Slots = new DData();
                    player.HomeGuardInfo.EndlessReward = 0;
                    foreach (var levelCfg in HomeGuardLevelConfigCategory.Instance.Values)
                    {
                        // For each level config, every reward index below
                        // CommonConfig.HomeGuardReward.Length is checked, and only rewards that
                        // are set get cleared.
                        for (int i = 0; i < CommonConfig.HomeGuardReward.Length; i++)
                        {
                            if (player.HomeGuardInfo.CheckReward(levelCfg.Id, i))
                            {
                                player.HomeGuardInfo.SetReward(levelCfg.Id, i, false);
                            }
                        }
                    }
                    // Existing home-guard special units are removed first. A null list means there
                    // are none, and the loop is skipped.
                    var baseUnits = player.SpecialUnit.GetUnitEnsList(UnitEnsType.HomeGuard);
                    if (baseUnits != null)
                    {
                        foreach (var unit in baseUnits)
                        {
                            player.RemoveSpecialUnit(unit.IID, "家园守卫");
                        }
                    }
                    // Adds one special unit for each hero config marked IsStar. AddSpecialUnit
                    // writes the new id into newIID through ref; that id is used to look up the
                    // unit and force level 1 when its Type is 7.
                    foreach (var cfg in HomeGuardHeroConfigCategory.Instance.Values)
                    {
                        if (cfg.IsStar)
                        {
                            long newIID = 0L;
                            player.AddSpecialUnit(ref newIID, cfg.Unit, "家园守卫", 7, 1, 3);
                            var unit = player.GetUnit(newIID);
                            if (unit != null && unit.Type == 7)
                            {
                                unit.Level = 1;
                            }
                        }
                    }
                    break;
                case "trialtower":
                    // Both trial tower levels are set to 100 and the daily hook runs. Then the
                    // player's entries are deleted from ranks 26 and 25.
                    player.TrialTowerInfo.SingleLevel = 100;
                    player.TrialTowerInfo.AllLevel = 100;
                    player.TrialTowerInfo.OnDaily();
                    await Api.Rank.DeleteAsync(26, player.Guid);
                    await Api.Rank.DeleteAsync(25, player.Guid);
                    break;
                case "cacheDay":
                    Log.Info("关卡停留天数重置");
                    // Resets the battle level cache, passing true.
                    player.Role.UpdateBattleLevelCache(true);
                    break;
                case "themeBoss":
                    Log.Info("活动Boss重置");
                    // Forwarded to the zone, where ProcessZone resets ZoneThemeComponent for the
                    // "id" query value.
                    return await SendZone(args);
                case "themeBossDamage":
                    Log.Info("活动Boss伤害增加");
                    // Looks up the theme boss handler by the "id" query value, adds the "damage"
                    // query amount for this role, and returns the handler's response directly.
                    Theme_ThemeBoss themeBoss = ThemeComponentSystem.GetHandler<Theme_ThemeBoss>(SingleComponent<ThemeComponent>.Instance, args.QueryInt("id"));
                    DData response = await themeBoss.AddDamageAsync(player.Role, args.QueryLong("damage"));
                    return response;

                case "cleargift":
                    player.Role.GiftPacks.Clear();
                    break;
                case "firstcharge":
                    // First charge reset only clears flag 26.
                    player.SetRecord(26, false);
                    break;
                case "zonedan":
                // These five modules do nothing on the game server: SendZone forwards them, and
                // ProcessZone performs the reset on the zone side.
                case "zonecup":
                case "zonegod":
                case "zonevoidclash":
                case "zonedestinyarena":
                    return await SendZone(args);
                case "heropoetry":
                    player.Role.HeroPoetryInfo.Clear();
                    break;
                case "fish":
                    // Besides clearing fishing data and fish, free bait is zeroed and the balance
                    // time moves to the start of the current game day. Flag 508 is then cleared
                    // for every fish config id before the rod and fish attributes are recomputed.
                    player.FishingInfo.Clear();
                    player.Fishs.Clear();
                    player.FishingInfo.FreeBait = 0;
                    player.FishingInfo.BalanceTime = (long)DateMgr.Game.GetDayStartTime();
                    foreach (FishConfig fishConfig in FishConfigCategory.Instance.Values)
                    {
                        player.SetRecord(508, fishConfig.Id, false);
                    }
                    player.Role.CultivateData.RefreshFishRodAttr();
                    player.Role.CultivateData.RefreshFishsAttr();
                    player.Role.SetTaskRecord(1122, 0);
                    break;
                case "title":
                    // Loops ids 1 through MaxId inclusive, so MaxId 5 clears bonus flags 1 to 5,
                    // including ids that have no config entry.
                    player.Figure.TitleLevel = 0;
                    int titleMaxId = TitleLevelTaskConfigCategory.Instance.MaxId;
                    for (int i = 1; i <= titleMaxId; i++)
                    {
                        player.Profile.SetTitleTaskBonused(i, false);
                    }
                    break;
                case "nationalday":
                    // The as-cast yields null when theme type 160 is absent or is not a
                    // ThemePresent, and then nothing is cleared.
                    ThemePresent themePresent = player.Role.GetThemeByType(160) as ThemePresent;
                    if (themePresent != null)
                    {
                        themePresent.ClearBonused();
                    }
                    break;
                case "resonance":
                    // Unlocks 36, 75 and 156 are revoked before the resonance data is cleared.
                    player.SetUnlock(36, false);
                    player.SetUnlock(75, false);
                    player.SetUnlock(156, false);
                    player.ResonanceInfo.Clear();
                    break;
                case "maze":
                    // Team 49 is dropped and rebuilt from the PVE team before the maze refresh is
                    // awaited, so the refresh sees the copied team.
                    player.Role.Teams.Drop(49);
                    player.Role.Teams.CopyFromPve(49, true);
                    await player.MazeInfo.RefreshData(player);
                    break;
                case "collectionstele":
                    player.CollectionStele.Clear();
                    // Collection stele attributes are recomputed right after the clear, so the
                    // cleared data no longer counts.
                    player.Role.CultivateData.RefresshCollectSteleAttr();
                    break;
                case "herospirit":
                    // Shop 25 may be missing, and the null-conditional call then skips the
                    // refresh. Chapter reset times are zeroed for chapters 1 through MaxChapter
                    // inclusive.
                    PlayShop heroSpiritShop = player.Shops.Get(25);
                    heroSpiritShop?.RefreshShopGood();
                    player.HeroSpiritInfo.ResetTime = 0;
                    player.HeroSpiritInfo.MaxAchieve = 0;
                    for (int chapter = 1; chapter <= HeroSpiritConfigCategory.Instance.MaxChapter; chapter++)
                    {
                        player.HeroSpiritInfo.SetChapterResetTime(chapter, 0);
                    }
                    break;
                case "herospiritfull":
                    // Raises every enabled hero spirit in the current plan to its configured star
                    // and records, per plan, how many items that would have used.
                    HeroSpiritContainer spiritContainer = player.HeroSpiritContainer;
                    int plan = player.HeroSpiritInfo.Plan;
                    foreach (HeroSpiritConfig config in HeroSpiritConfigCategory.Instance.GetAll())
                    {
                        if (!config.Disable)
                        {
                            // Entries are keyed by an id built from plan and config id. A missing
                            // entry is created under that id, passed through RadixHelper.UID, with
                            // empty data.
                            int ensId = HeroSpiritEns.GetEnsId(plan, config.Id);
                            HeroSpiritEns spiritEns = spiritContainer.Get(ensId);
                            int itemUse = 0;
                            if (spiritEns == null)
                            {
                                spiritEns = spiritContainer.New(RadixHelper.UID(ensId), new DData()) as HeroSpiritEns;
                            }
                            if (config.IsSkill())
                            {
                                HeroSpiritSkillConfig skillConfig = HeroSpiritSkillConfigCategory.Instance.Get(config.Chapter);
                                // Skill spirits sum Needs[star] from the current star up to the
                                // target, counting 0 for a missing skill config or an index past
                                // the array. For example, star 1 to target 3 with Needs {5,10,20}
                                // adds 10 + 20 = 30 of item 1295.
                                for (int star = spiritEns.Star; star < config.Star; star++)
                                {
                                    int need = skillConfig != null && skillConfig.Needs.Length > star ? skillConfig.Needs[star] : 0;
                                    itemUse += need;
                                }
                                player.HeroSpiritInfo.AddPlanItemUse(plan, 1295, itemUse);
                            }
                            else
                            {
                                // Other spirits use one of each needed item per missing star, plus
                                // one more when the entry is not yet active. For example, an
                                // inactive entry at star 0 with target 2 charges 3 of each item in
                                // config.Needs. A star already above the target gives a negative
                                // count.
                                itemUse = config.Star - spiritEns.Star;
                                if (!spiritEns.IsActive)
                                {
                                    itemUse++;
                                }
                                for (int j = 0; j < config.Needs.Length; j++)
                                {
                                    player.HeroSpiritInfo.AddPlanItemUse(plan, config.Needs[j], itemUse);
                                }
                            }
                            // State is written only after usage is computed, since both paths read
                            // the old Star and IsActive.
                            spiritEns.IsActive = true;
                            spiritEns.Star = config.Star;
                            spiritEns.AfterEnsRefresh(null, true);
                        }
                    }
                    player.Role.CultivateData.RefreshHeroSpirit();
                    player.AddExtraMessage(11, 46);
                    break;
                case "herospiritfullitem":
                    // A HashSet collects the items needed by enabled non-skill spirits, so an item
                    // shared by several configs is granted only once.
                    HashSet<int> needItems = new HashSet<int>();
                    foreach (HeroSpiritConfig config in HeroSpiritConfigCategory.Instance.GetAll())
                    {
                        if (!config.IsSkill() && !config.Disable)
                        {
                            for (int j = 0; j < config.Needs.Length; j++)
                            {
                                needItems.Add(config.Needs[j]);
                            }
                        }
                    }
                    // The "num" query value is raised to at least 1, so 0 or a negative value
                    // grants 1 of each item.
                    int itemNum = System.Math.Max(1, args.QueryInt("num"));
                    foreach (int itemId in needItems)
                    {
                        player.GiveBonus(itemId, itemNum, "GM", 0, 0L);
                    }
                    break;
                case "charge2":
                    // A "num" of 0 or less becomes 128 before the buff refresh.
                    int diamond = args.QueryInt("num");
                    if (diamond <= 0)
                        diamond = 128;
                    player.Role.RefreshDailyChargeBuff2(diamond);
                    break;
                case "rewardboard":
                    player.Daily.RewardBoardRefreshTimes = 0;
                    break;
                case "tohno":
                // These modules take no action here and fall through to Success.
                case "areagodfalllocal":
                    break;
                case "importrole":
                    {
                        // A source guid is required; an empty one returns an error before anything
                        // is scheduled.
                        string importRoleGuid = args.QueryString("guid");
                        if (string.IsNullOrEmpty(importRoleGuid))
                        {
                            return ResponseUtil.CommonError("guid不能为空");
                        }
                        // The player guid is copied into a local, so the delayed callback uses the
                        // value captured now.
                        string importPlayerGuid = player.Guid;
                        // The import runs in a callback after a delay of 100, so Handle returns
                        // Success before the import starts and its result only reaches the log. If
                        // there is no TimerComponent, the null-conditional skips the import
                        // without any message.
                        Game.Scene.GetComponent<TimerComponent>()?.Delay(100, async () =>
                        {
                            string importResult;
                            string localRoleFilePath = App.Options.GetRoleFile(importRoleGuid, ".txt");
                            // A local role file for the source guid takes priority; the
                            // ImportRoleCos path runs only when that file is absent.
                            if (File.Exists(localRoleFilePath))
                            {
                                Log.Info($"[ImportRole] 角色({importPlayerGuid})命中本地角色文件，走本地导入，不再拉取COS：source={importRoleGuid}，file={localRoleFilePath}");
                                importResult = await PlayerComponentSystem.ImportRole(PlayerComponent.Instance, importPlayerGuid, importRoleGuid);
                            }
                            else
                            {
                                Log.Info($"[ImportRole] 角色({importPlayerGuid})本地角色文件不存在({localRoleFilePath})，走COS导入：source={importRoleGuid}");
                                importResult = await PlayerComponentSystem.ImportRoleCos(PlayerComponent.Instance, importPlayerGuid, importRoleGuid);
                            }
                            Log.Info($"[ImportRole] {importResult}");
                        });
                    }
                    break;
                case "exportrole":
                    {
                        // Defaults to the calling player's guid when none is given, and the
                        // "islocal" flag picks a local export over the remote one. The result
                        // string is logged, not returned.
                        string exportRoleGuid = args.QueryString("guid");
                        if (string.IsNullOrEmpty(exportRoleGuid))
                        {
                            exportRoleGuid = player.Guid;
                        }
                        string exportResult = string.Empty;
                        bool exportIsLocal = args.QueryBoolean("islocal");
                        if (exportIsLocal)
                        {
                            exportResult = await PlayerComponentSystem.ExportRole(PlayerComponent.Instance, exportRoleGuid);
                        }
                        else
                        {
                            exportResult = await PlayerComponentSystem.ExportRoleCos(PlayerComponent.Instance, exportRoleGuid);
                        }
                        Log.Info(exportResult);
                    }
                    break;
                default:
                    // The module is only logged here; the method still returns Success.
                    Log.Error("Not support data repair of " + args.QueryString("module"));
                    break;
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Zeroes every collection group level and resets every collect-value bonus, then empties
        /// the skill data, the value and the collections. It rebuilds fixed attributes before
        /// recomputing both collection attribute sets, and notifies with message 11, 11.
        /// </summary>
        private void ClearCollection(Player player)
        {
            foreach (int key in CollectionGroupConfigCategory.Instance.Keys)
            {
                player.Profile.SetCollectionGroupLevel(key, 0);
            }
            foreach (int key in CollectValueAttrConfigCategory.Instance.Keys)
            {
                player.Profile.ResetCollectAttrBonus(key);
            }
            player.Profile.CollectionSkillsData = new DData();
            player.Profile.CollectValue = 0;
            player.Collections.Clear();
            player.FixPlayerAttrs();
            player.Role.CultivateData.RefreshCollectAttr();
            player.Role.CultivateData.RefreshCollectValueAttr();
            player.AddExtraMessage(11, 11);
        }

        private void ClearAdventure(Player player)
        {
            // Sets the VIP level to 0 and rebuilds fixed attributes, then clears activity 15. It
            // recomputes VIP attributes last and sends message 11 with 13L.
            player.Role.SetVipLevel(0, 0);
            player.FixPlayerAttrs();
            var advAct = player.Role.GetActivity(15);
            advAct.Clear();
            player.Role.CultivateData.RefreshVIPAttr();
            player.AddExtraMessage(11, 13L);
        }

        private void ReCalcPlayerAttrs(Player player)
        {
            player.FixPlayerAttrs();
        }

        /// <summary>
        /// Unloads the ladder component, drops rank 9 and deletes both ladder hash keys before
        /// Init, so Init starts from empty storage. The team hash is read back and logged, then the
        /// player's ladder info is cleared and reloaded.
        /// </summary>
        private async ETTask ResetLadder(Player player)
        {
            await LadderComponentSystem.Unload(LadderComponent.Instance);
            await Api.Rank.DropAsync(9, 0);
            await Redis.COMMON.RemoveKeyAsync(LadderComponent.Instance.HASH_KEY);
            await Redis.COMMON.RemoveKeyAsync(LadderComponent.Instance.TEAM_HASH_KEY);
            await LadderComponentSystem.Init(LadderComponent.Instance);
            var ddata = await Redis.COMMON.LoadDDataAsync(LadderComponent.Instance.TEAM_HASH_KEY);
            Log.Error(ddata.ToString());
            player.Role.LadderInfo.Clear();
            await RoleSystem.LoadLadder(player);
        }

        /// <summary>
        /// Defers to the base implementation for every module.
        /// </summary>
        public override ETTask<DData> ProcessDist(DData args)
        {
            string module = args.QueryString("module");
            return base.ProcessDist(args);
        }
        /// <summary>
        /// Zone-side half of the forwarded modules, where each case resets a singleton zone
        /// component. themeBoss and zonevoidclash both reset ZoneThemeComponent for the "id" value.
        /// An unlisted module gets an error response instead of Success.
        /// </summary>
        public override async ETTask<DData> ProcessZone(DData args)
        {
            string module = args.QueryString("module");
            switch (module)
            {
                case "zonedan":
                    ZoneDanComponentSystem.Reset(SingleComponent<ZoneDanComponent>.Instance);
                    break;
                case "zonecup":
                    await ZoneCupComponentSystem.Reset(SingleComponent<ZoneCupComponent>.Instance);
                    break;
                case "zonegod":
                    ZoneGodRegionComponentSystem.Reset(SingleComponent<ZoneGodRegionComponent>.Instance);
                    break;
                case "themeBoss":
                    ZoneThemeComponentSystem.Reset(SingleComponent<ZoneThemeComponent>.Instance, args.QueryInt("id"));
                    break;
                case "zonevoidclash":
                    ZoneThemeComponentSystem.Reset(SingleComponent<ZoneThemeComponent>.Instance, args.QueryInt("id"));
                    break;
                case "zonedestinyarena":
                    // The destiny arena is reset first, then the cup reset is awaited.
                    ZoneDestinyArenaComponentSystem.Reset(SingleComponent<ZoneDestinyArenaComponent>.Instance);
                    await ZoneDestinyArenaCupComponentSystem.Reset(SingleComponent<ZoneDestinyArenaCupComponent>.Instance);
                    break;
                default:
                    return ResponseUtil.CommonError("未支持" + module);
            }
            return ResponseUtil.Success;
        }
        /// <summary>
        /// Area-side half reached through SendArea: resets AreaPlayServiceComponent for the
        /// matching config. An unlisted module gets an error response.
        /// </summary>
        public override async ETTask<DData> ProcessArea(PlayServiceConfig service, DData args)
        {
            string module = args.QueryString("module");
            switch (module)
            {
                case "areatrain":
                    await PlayServiceSystem.ResetAsync(SingleComponent<AreaPlayServiceComponent>.Instance, AreaTrainConfig.AreaTrainService);
                    break;
                case "areagodfall":
                    await PlayServiceSystem.ResetAsync(SingleComponent<AreaPlayServiceComponent>.Instance, AreaGodFallConfig.AreaGodFallService);
                    break;
                default:
                    return ResponseUtil.CommonError("未支持" + module);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Forwards the unchanged args under the "repair_data" command, so the zone side dispatches
        /// on the same module value.
        /// </summary>
        private ETTask<DData> SendZone(DData args)
        {
            return DebugComponentSystem.SendZone(DebugComponent.Instance, "repair_data", args);
        }
    }
}
