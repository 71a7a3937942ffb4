/*
 * Applies debug commands to one player's data, choosing the command from the "type" value in the
 * request DData. Handle is the entry point: each case reads its own parameters from args, then
 * either changes player or role state directly or calls a helper further down. A type that matches
 * no case falls through to a plain success. A few commands reach past the player. reset_dailyboss
 * resets shared boss state and forwards the same args through DebugComponent, and ProcessZone
 * handles that type on the zone side. godfallgmarea posts to dists, and ProcessDist runs GodFallGm
 * there to walk the power ranking.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// IGMCommand subclass that overrides Handle for per-player commands and ProcessZone and
    /// ProcessDist for commands forwarded to zone and dist servers.
    /// </summary>
    public class role_oper : IGMCommand
    {
        /// <summary>
        /// Returns success after the switch unless a case returns early. The early returns are: the
        /// handbook cases when there is nothing to change, tohnowin when no chapter config exists,
        /// jump_voidclash with an error key, and unbind with the login component's own result.
        /// </summary>
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            // QueryString defaults to null, and a null switch value matches no case, so a request
            // without "type" only returns success.
            switch (args.QueryString("type", null))
            {
                case "daily":
                {
                    // Passes the current game time so daily state is recomputed as of now.
                    player.Role.UpdateDaily(DateMgr.Game.Now);
                    break;
                }
                case "reset_ads_purchase_times":
                {
                    // The player may not have this activity; in that case there is nothing to
                    // reset and the case just breaks.
                    ActivityAds activity = player.Role.GetActivity<ActivityAds>(ActivityType.ActivityAds);
                    if (activity != null)
                    {
                        ActivityAdsConfigCategory.Instance.ResetPurchaseTimes(activity);
                    }

                    break;
                }
                case "set_tutorial":
                {
                    // The key is passed through unchanged; SetTutorial treats the value "all" as
                    // every tutorial type.
                    string key = args.QueryString("key", null);
                    SetTutorial(player, key);
                    break;
                }
                case "reset_tutorial":
                {
                    string key = args.QueryString("key", null);
                    ResetTutorial(player, key);
                    break;
                }
                case "daily_active":
                {
                    // A missing "num" gives 0, which is still passed on to AddDailyActive.
                    int num = args.QueryInt("num", 0);
                    DailyActive(player, num);
                    break;
                }
                case "lock_system":
                {
                    // The "id" parameter is read as the unlock kind that LockSystem switches off.
                    int unlockKind = args.QueryInt("id", 0);
                    LockSystem(player, unlockKind);
                    break;
                }
                case "clear_currency":
                {
                    ClearCurrency(player);
                    break;
                }
                case "clear_diamond":
                {
                    ClearDiamond(player);
                    break;
                }
                case "reset_team_presets":
                {
                    ResetTeamPresets(player);
                    break;
                }
                case "clear_mailconfigrecord":
                {
                    int id = args.QueryInt("id", 0);
                    // Passing false unsets the mail-receive record for this config id; a missing
                    // id gives 0.
                    player.SetRecord(RecordType.MailReceive, id, false);
                    break;
                }
                case "explore_quick":
                {
                    // A missing or non-positive hour makes QuickExplore fall back to its two-hour
                    // default.
                    int hour = args.QueryInt("hour", 0);
                    QuickExplore(player, hour);
                    break;
                }
                case "jump_maplevel":
                {
                    // Awaited because the map jump ends with several awaited unlock checks.
                    await JumpMapLevel(player, args);
                    break;
                }
                case "jump_tower":
                {
                    await JumpTower(player, args);
                    break;
                }
                case "jump_racetower":
                {
                    await JumpRaceTower(player, args);
                    break;
                }
                case "unlock_shape":
                {
                    UnlockShape(player);
                    break;
                }
                case "unlock_system":
                {
                    await UnlockSystem(player, args);
                    break;
                }
                case "getunit":
                {
                    // Only logs. It looks in the normal unit container first and then in special
                    // units; flag records that the unit came from special units. Both the found
                    // and the not-found outcomes are logged at Error level, and no state changes.
                    long iid = args.QueryLong("iid", 0L);
                    bool flag = false;
                    UnitEns unit = player.UnitContainer.GetUnit(iid);
                    if (unit == null)
                    {
                        unit = player.SpecialUnit.GetSpecialUnit(iid);
                        flag = true;
                    }

                    if (unit != null)
                    {
                        Log.Error($"find unit[{iid}] : {unit.UnitId}-{unit.Level}-{unit.Quality} isSpecial|{flag} ---{player.Guid}");
                        break;
                    }

                    Log.Error($"can't find unit[{iid}] : ---{player.Guid}");
                    break;
                }
                case "reset_dailyboss":
                {
                    // The player's own boss progress is zeroed first. Then the shared
                    // DailyBossComponent is reset, and finally the same args are sent to the zone
                    // so ProcessZone resets the zone-side component.
                    player.DailyBossInfo.BossDamage = 0;
                    player.DailyBossInfo.BossStep = 0;
                    player.DailyBossInfo.ServerRewardId = 0;
                    player.DailyBossInfo.AccuDamage = 0;
                    await DailyBossComponentSystem.ResetAsync(SingleComponent<DailyBossComponent>.Instance);
                    await DebugComponentSystem.SendZone(SingleComponent<DebugComponent>.Instance, "role_oper", args);
                    break;
                }
                case "vip_level":
                {
                    // Reads "level" inside SetVipLevel and rebuilds the charge level from zero.
                    SetVipLevel(player.Role, args);
                    break;
                }
                case "unlock_slots":
                {
                    // Unlocks three fixed slot configs by id; the Get result goes straight into
                    // SetSlotUnlock.
                    PlayerProfileSystem.SetSlotUnlock(player.Role, UnitSlotConfigCategory.Instance.Get(201), true);
                    PlayerProfileSystem.SetSlotUnlock(player.Role, UnitSlotConfigCategory.Instance.Get(302), true);
                    PlayerProfileSystem.SetSlotUnlock(player.Role, UnitSlotConfigCategory.Instance.Get(304), true);
                    break;
                }
                case "setscoredraw":
                {
                    SetScoreDraw(player, args);
                    break;
                }
                case "setrelicaccudraw":
                {
                    SetRelicAccuDraw(player, args);
                    break;
                }
                case "handbookcheat":
                {
                    // Marks every task of the next handbook level (HandBookLevel + 1) as rewarded.
                    // It grants no bonus and leaves HandBookLevel unchanged. With no config for
                    // that level it returns success at once.
                    var config = HandBookTaskConfigCategory.Instance.GetRewords(player, player.Profile.HandBookLevel + 1);
                    if (config == null)
                    {
                        return await ResponseUtil.SuccessTask();
                    }

                    foreach (var task in config)
                    {
                        player.SetRecord(RecordType.HandBookTaskReword, task.Id);
                    }

                    break;
                }
                case "handbookcheatjump":
                {
                    // HandBookLevel counts finished levels, so curLv is the level currently being
                    // worked on. The request names the working level wanted, clamped to at least
                    // 1, and an equal value returns without changes.
                    int level = args.QueryInt("level", 0);
                    int curLv = player.Profile.HandBookLevel + 1;
                    int newLv = UnityEngine.Mathf.Max(1, level);
                    if (newLv == curLv)
                    {
                        return await ResponseUtil.SuccessTask();
                    }

                    // Moving back clears reward records for every level from curLv down to newLv
                    // inclusive, then stores newLv - 1 so newLv becomes the working level.
                    // Example: HandBookLevel 5 gives curLv 6; level 3 clears levels 6, 5, 4 and 3
                    // and stores 2.
                    if (curLv > newLv)
                    {
                        for (int i = curLv; i >= newLv; i--)
                        {
                            var config = HandBookTaskConfigCategory.Instance.GetRewords(player, i);
                            if (config != null)
                            {
                                foreach (var task in config)
                                {
                                    player.SetRecord(RecordType.HandBookTaskReword, task.Id, false);
                                }
                            }
                        }

                        player.Profile.HandBookLevel = newLv - 1;
                    }
                    else
                    {
                        // targetLv is overwritten with i on each pass. A full loop therefore ends
                        // at newLv - 1, while a level with no config stops the loop with targetLv
                        // at that level. Example: HandBookLevel 2 gives curLv 3; level 6 processes
                        // levels 3, 4 and 5 and stores 5.
                        int targetLv = newLv;
                        for (int i = curLv; i < newLv; i++)
                        {
                            var config = HandBookTaskConfigCategory.Instance.GetRewords(player, i);
                            targetLv = i;
                            if (config == null)
                            {
                                break;
                            }

                            foreach (HandBookTaskConfig task in config)
                            {
                                // Bonuses go only to tasks not yet recorded, so running the jump
                                // again over the same levels does not pay twice.
                                if (!player.HasRecord(RecordType.HandBookTaskReword, task.Id))
                                {
                                    player.SetRecord(RecordType.HandBookTaskReword, task.Id);
                                    player.GiveBonus(task.GetBonusInfos(), "GM", 0);
                                }
                            }

                            // Each level is finished in ascending order after its tasks are
                            // recorded.
                            await player.FinishHandBook(i);
                        }

                        // The records of the new working level are unset so that level starts with
                        // no tasks rewarded.
                        var c2 = HandBookTaskConfigCategory.Instance.GetRewords(player, targetLv + 1);
                        if (null != c2)
                        {
                            foreach (var task in c2)
                            {
                                player.SetRecord(RecordType.HandBookTaskReword, task.Id, false);
                            }
                        }

                        player.Profile.HandBookLevel = targetLv;
                    }

                    break;
                }
                case "powerchiplevelmax":
                {
                    // Sets the chip level to a fixed large value; nothing here clamps it against
                    // config.
                    player.PowerChip.Level = 9999;
                    break;
                }
                case "tohnowin":
                {
                    // Finds the player's current new chapter; Get may return null, and then the
                    // case returns success without changes.
                    var chaper = TohnoConfigCategory.Instance.GetTohnoNewChapter(player);
                    var tohnoConfig = TohnoConfigCategory.Instance.Get(chaper);
                    if (tohnoConfig == null)
                    {
                        return await ResponseUtil.SuccessTask();
                    }

                    List<TohnoLevelConfig> levelConfigs = TohnoLevelConfigCategory.Instance.GetLevel(tohnoConfig.Id);

                    // Bits 0, 1 and 2 are set in one value, and that same value is written for
                    // every level of the chapter.
                    int bits = 0;
                    BitsHelper.SetBit(ref bits, 0, true);
                    BitsHelper.SetBit(ref bits, 1, true);
                    BitsHelper.SetBit(ref bits, 2, true);
                    foreach (var obj in levelConfigs)
                    {
                        TohnoInfoExtension.SetTohnoBit(player.TohnoInfo, obj.Chapter, obj.SubId, bits);
                    }

                    break;
                }
                case "diamondadvcheat":
                {
                    // Puts the adventure back to node 10 with state 0 and not over, without
                    // touching its level.
                    player.DiamondAdventure.InNode = 10;
                    player.DiamondAdventure.State = 0;
                    player.DiamondAdventure.IsOver = false;
                    break;
                }
                case "diamondadvup":
                {
                    // Marks the current node as passed and counts one NodePass task. NextLevel is
                    // set only while Level + 1 is below 30: Level 28 sets 29, and Level 29 leaves
                    // it unchanged. RefreshDay is zeroed before UpdateDaily runs.
                    player.DiamondAdventure.IsOver = true;
                    player.DiamondAdventure.AddTaskValue((int)DiamondAdventureTaskType.NodePass);
                    int guardLevel = player.DiamondAdventure.Level + 1;
                    if (guardLevel < 30)
                    {
                        player.DiamondAdventure.NextLevel = guardLevel;
                    }

                    player.DiamondAdventure.RefreshDay = 0;
                    player.DiamondAdventure.InNode = 10;
                    player.DiamondAdventure.State = 1;
                    player.DiamondAdventure.UpdateDaily();
                    break;
                }
                case "jump_homeguard":
                {
                    // The same "level" parameter goes either to the endless level or to the normal
                    // level, depending on isEndless.
                    bool isEndless = args.QueryBoolean("isEndless", false);
                    if (isEndless)
                    {
                        player.HomeGuardInfo.EndlessLevel = args.QueryInt("level", 0);
                    }
                    else
                    {
                        player.HomeGuardInfo.Level = args.QueryInt("level", 0);
                    }

                    break;
                }
                case "jump_challengedungeon":
                {
                    // Sets chapter and level, forces single mode and clears reward records, so
                    // rewards for the new position can be claimed again.
                    player.ChallengeDungeonInfo.Chapter = args.QueryInt("chapter", 0);
                    player.ChallengeDungeonInfo.Level = args.QueryInt("level", 0);
                    player.ChallengeDungeonInfo.IsMulti = false;
                    player.ChallengeDungeonInfo.ClearRewardRec();
                    break;
                }
                case "jump_trialTower":
                {
                    // The first argument selects single or multi mode; the third argument is
                    // always 0 here.
                    player.TrialTowerInfo.SetLevel(args.QueryBoolean("isSingle", false), args.QueryInt("level", 0), 0);
                    break;
                }
                case "castletrialcamplv":
                {
                    // Both the high and the low track get the same storey "lv"; their scores are
                    // zeroed and their box flags cleared.
                    player.CastleTrainCampInfo.HightScore = 0;
                    player.CastleTrainCampInfo.HightStorey = args.QueryInt("lv", 0);
                    player.CastleTrainCampInfo.LowScore = 0;
                    player.CastleTrainCampInfo.LowStorey = args.QueryInt("lv", 0);
                    player.CastleTrainCampInfo.ClearLowBoxFlag();
                    player.CastleTrainCampInfo.ClearHightBoxFlag();
                    break;
                }
                case "refreshtask":
                {
                    // Generates reward board tasks "num" times, counting each generation as a
                    // refresh.
                    TryGenerateTasks(player, args);
                    break;
                }
                case "worldtreelv":
                {
                    int level = args.QueryInt("lv", 0);
                    // The new level is written first so the attribute refresh, the extra message
                    // and the rank insert all see it.
                    player.Profile.WorldTreeLevel = level;

                    player.Role.CultivateData.RefreshWorldTreeAttr();
                    player.AddExtraMessage(11, (long)ExtraType.WorldTree);
                    Api.Rank.TryInsert(player.Role, RankType.WorldTree, level, 0, 0);
                    break;
                }
                case "heropoetry":
                {
                    // Removes every hero poetry special unit and clears HeroPoetryInfo, then
                    // rebuilds progress from "str" in the form "chapter,day,level". parse must
                    // hold three integers.
                    List<UnitEns> heroPoetryUnits = player.Role.SpecialUnit.GetUnitEnsList(UnitEnsType.HeroPoetry);
                    if (null != heroPoetryUnits)
                    {
                        foreach (var v in heroPoetryUnits)
                        {
                            player.RemoveSpecialUnit(v.IID, "英雄诗篇");
                        }
                    }

                    player.HeroPoetryInfo.Clear();
                    string[] parse = args.QueryString("str", null).Split(',');

                    int chapterId = int.Parse(parse[0]);
                    int day8 = int.Parse(parse[1]);
                    int levelId = int.Parse(parse[2]);

                    // Chapters before chapterId are fully cleared and get their hero reward bit.
                    // In chapterId, days before day8 are fully cleared with chapter reward bits,
                    // and on day8 only levels with LevelId below levelId are cleared. Example:
                    // "2,3,5" clears all of chapter 1, days 1 to 2 of chapter 2, and levels below
                    // 5 on day 3.
                    for (int chapter = 1; chapter <= chapterId; ++chapter)
                    {
                        if (chapter < chapterId)
                        {
                            player.HeroPoetryInfo.SetHeroRewardBit(chapter);
                        }

                        var levelCount = HeroPoetryLevelConfigCategory.Instance.GetChapterNum(chapter);
                        for (int day = 1; day <= levelCount; ++day)
                        {
                            var levels = HeroPoetryLevelConfigCategory.Instance.GetConfigs(chapter, day);
                            foreach (var c in levels)
                            {
                                if (chapter < chapterId || day8 > day)
                                {
                                    player.HeroPoetryInfo.SetClearanceBit(chapter, day, c.LevelId);
                                    player.HeroPoetryInfo.SetChapterRewardBit(chapter, day);
                                }
                                else if (chapter == chapterId && day8 == day && c.LevelId < levelId)
                                {
                                    player.HeroPoetryInfo.SetClearanceBit(chapter, day, c.LevelId);
                                }
                            }
                        }
                    }

                    break;
                }
                case "jump_titlelevel":
                {
                    // Sets the title level, then refreshes its attributes and queues an extra
                    // message for it.
                    player.Figure.TitleLevel = args.QueryInt("level", 0);
                    player.Role.CultivateData.RefreshTitleLevelAttr();
                    player.AddExtraMessage(11, (int)ExtraType.TitleLevel);

                    break;
                }
                case "holyvaultjump":
                {
                    // "v" packs two values: v / 100 is the difficulty and v % 100 the level.
                    // Example: 305 gives difficulty 3 and level 5, so levels of 100 or more cannot
                    // be expressed. Star counts and the star reward are reset.
                    int levelInfo = args.QueryInt("v", 0);
                    int level = levelInfo / 100;
                    int exp = levelInfo % 100;
                    player.Role.HolyVaultInfo.Difficulty = level;
                    player.Role.HolyVaultInfo.Level = exp;
                    player.Role.HolyVaultInfo.StarReward = 0;
                    player.Role.HolyVaultInfo.Star1 = 0;
                    player.Role.HolyVaultInfo.Star2 = 0;
                    player.Role.HolyVaultInfo.Star3 = 0;
                    break;
                }
                case "holyvaultdraw":
                {
                    // A missing or non-positive value falls back to 10, and the amount is added to
                    // the current purchased draw times.
                    var value = args.QueryInt("v", 0);
                    if (value <= 0)
                    {
                        value = 10;
                    }

                    player.Role.HolyVaultInfo.BuyDrawTimes += value;
                    break;
                }
                case "castlepeak_lv":
                {
                    // "r" is the region and "s" the raw score; BuildScore combines them, and the
                    // combined value is stored on the member, in the rank and on the player.
                    int region = args.QueryInt("r", 0);
                    int score = args.QueryInt("s", 0);
                    string guid = player.Guid;
                    score = CastlePeakConfig.BuildScore(region, score);
                    var member = SingleComponent<CastlePeakComponent>.Instance.Data.Members.GetMember(guid);
                    if (null == member)
                    {
                        // A player not yet in the member list is added directly with the new
                        // region and score.
                        member = SingleComponent<CastlePeakComponent>.Instance.Data.Members.AddMember(guid, region, score);
                    }
                    else
                    {
                        // 先删from 再加to
                        SingleComponent<CastlePeakComponent>.Instance.Data.Members.DelRegion(member); 
                        // Region and score change while the member is out of the region index, so
                        // AddRegion files it under the new region.
                        member.Region = region;
                        member.Score = score;
                        SingleComponent<CastlePeakComponent>.Instance.Data.Members.AddRegion(member);
                    }
                    
                    Api.Rank.TryInsert((int) RankType.CastlePeakMember, guid, score);
                    player.CastlePeakInfo.SetScore(region, score);
                    player.Role.SetTaskMaxRecord((int)MainTaskTypeEnum.CastlePeakRegion, region);
                    break;
                }
                case "godfallgm":
                {
                    // Fire and forget: Handle returns success before GodFallGm finishes. num 0
                    // means no limit on how many players join.
                    GodFallGm(args.QueryInt("num", 0)).Coroutine();
                    break;
                }
                case "godfallgmarea":
                {
                    // Posts the args to dist servers; ProcessDist there starts GodFallGm with the
                    // same "num".
                    PostZoneDists(args);
                    break;
                }
                case "godfallteam":
                {
                    player.Role.GodFallInfo.QuickTeam();
                    break;
                }
                case "mazeitem":
                {
                    int id = args.QueryInt("id", 0);
                    // An unknown id leaves the case. Otherwise the item toggles: if not held it is
                    // added to Remains and, if absent, to WinCureRemains; if held it is removed
                    // from both.
                    MazeRemainsConfig config = MazeRemainsConfigCategory.Instance.Get(id);
                    if (null == config)
                    {
                        break;
                    }

                    if (!player.MazeInfo.Remains.Contains(config.Id))
                    {
                        player.MazeInfo.Remains.Add(config.Id);
                        // Assigning the mutated list back to its own property sends the in-place
                        // change through the property setter.
                        player.MazeInfo.Remains = player.MazeInfo.Remains;

                        if (!player.MazeInfo.WinCureRemains.Contains(config.Id))
                        {
                            player.MazeInfo.WinCureRemains.Add(config.Id);
                            player.MazeInfo.WinCureRemains = player.MazeInfo.WinCureRemains;
                        }
                    }
                    else
                    {
                        player.MazeInfo.Remains.Remove(config.Id);
                        player.MazeInfo.Remains = player.MazeInfo.Remains;

                        if (player.MazeInfo.WinCureRemains.Contains(config.Id))
                        {
                            player.MazeInfo.WinCureRemains.Remove(config.Id);
                            player.MazeInfo.WinCureRemains = player.MazeInfo.WinCureRemains;
                        }
                    }

                    break;
                }
                case "jump_jobtrial":
                {
                    // boxNum counts completed groups of five levels below the target. Level 12
                    // gives 2, level 10 gives 1, level 5 gives 0, and level 0 gives -1, which is
                    // clamped to 0.
                    int battleType = player.JobTrialInfo.GetBattleType();
                    int level = args.QueryInt("level", 0);
                    int left = level % 5;
                    int boxNum = level / 5;
                    if (left == 0)
                    {
                        boxNum--;
                    }

                    if (boxNum < 0)
                    {
                        boxNum = 0;
                    }

                    // Only battle types 1 to 4 are written; any other type changes nothing.
                    switch (battleType)
                    {
                        case 1:
                            player.JobTrialInfo.JobLevel1 = level;
                            player.JobTrialInfo.Box1 = boxNum;
                            break;
                        case 2:
                            player.JobTrialInfo.JobLevel2 = level;
                            player.JobTrialInfo.Box2 = boxNum;
                            break;
                        case 3:
                            player.JobTrialInfo.JobLevel3 = level;
                            player.JobTrialInfo.Box3 = boxNum;
                            break;
                        case 4:
                            player.JobTrialInfo.JobLevel4 = level;
                            player.JobTrialInfo.Box4 = boxNum;
                            break;
                    }

                    break;
                }
                case "fish_lv":
                {
                    // The three fish cases clamp the value to at least 1, then refresh fishing
                    // attributes and queue the fishing extra message.
                    int lv = args.QueryInt("s", 0);
                    player.FishingInfo.FishingLevel = Math.Max(1, lv);
                    player.Role.CultivateData.RefreshFishingAttr();
                    player.Role.AddExtraMessage(11, (long)ExtraType.Fishing);
                    break;
                }
                case "fish_rlv":
                {
                    int lv = args.QueryInt("s", 0);
                    player.FishingInfo.FishingRodLevel = Math.Max(1, lv);
                    player.Role.CultivateData.RefreshFishingAttr();
                    player.Role.AddExtraMessage(11, (long)ExtraType.Fishing);
                    break;
                }
                case "fish_star":
                {
                    int lv = args.QueryInt("s", 0);
                    player.FishingInfo.FishingRodStar = Math.Max(1, lv);
                    player.Role.CultivateData.RefreshFishingAttr();
                    player.Role.AddExtraMessage(11, (long)ExtraType.Fishing);
                    break;
                }
                case "setdiamond_drawtimes":
                {
                    // The three setdiamond cases write the given count directly, defaulting to 0.
                    var value = args.QueryInt("times", 0);
                    player.Role.DrawInfo.DiamondDrawTimes = value;
                    break;
                }
                case "setdiamond_totaltimes":
                {
                    var value = args.QueryInt("times", 0);
                    player.Role.DrawInfo.DiamondTotalTimes = value;
                    break;
                }
                case "setdiamond_nextguardtimes":
                {
                    var value = args.QueryInt("times", 0);
                    player.Role.DrawInfo.DiamondNextGuardTimes = value;
                    break;
                }
                case "setlastactive":
                {
                    var value = args.QueryInt("v", 0);
                    // Overwrites the profile's last-active value with the raw "v" integer.
                    player.Role.Profile.LastActive = value;
                    break;
                }
                case "jump_voidclash":
                {
                    // Errors out unless the activity exists and is open, a rank handler is
                    // registered for it, and that handler is a void clash battle currently in
                    // battle.
                    VoidClashBattle voidClash = player.Role.GetVoidClash();
                    if (null == voidClash || !voidClash.IsOpening())
                    {
                        return ResponseUtil.CommonError("Activity_Over");
                    }

                    IThemeRankHandler item = SingleComponent<ThemeComponent>.Instance.GetRankHandler(voidClash.ID);
                    if (null == item)
                    {
                        return ResponseUtil.CommonError("Data_Error");
                    }

                    if (!(item is Theme_VoidClashBattle handler) || !handler.IsBattle)
                    {
                        return ResponseUtil.CommonError("Activity_Over");
                    }

                    int index = args.QueryInt("index", 0);
                    // index 1 to 3 selects a boss slot; 0 or a missing index passes every check
                    // and changes nothing.
                    if (index > 0)
                    {
                        // Before a slot is reset, MaxScore and MaxLevel are raised to the current
                        // sums of the three slots, so best results are kept.
                        int maxScore = voidClash.NewScore1 + voidClash.NewScore2 + voidClash.NewScore3;
                        if (voidClash.MaxScore < maxScore)
                        {
                            voidClash.MaxScore = maxScore;
                        }

                        int maxLevel = voidClash.NewLevel1 + voidClash.NewLevel2 + voidClash.NewLevel3;
                        if (voidClash.MaxLevel < maxLevel)
                        {
                            voidClash.MaxLevel = maxLevel;
                        }

                        switch (index)
                        {
                            // The chosen slot is set to level 100 with score 0; an index above 3
                            // resets no slot.
                            case 1:
                                voidClash.NewLevel1 = 100;
                                voidClash.NewScore1 = 0;
                                break;
                            case 2:
                                voidClash.NewLevel2 = 100;
                                voidClash.NewScore2 = 0;
                                break;
                            case 3:
                                voidClash.NewLevel3 = 100;
                                voidClash.NewScore3 = 0;
                                break;
                        }

                        //第几轮boss
                        int bossIndex = (handler.Stage - 1) * 3 + index - 1;
                        // bossIndex combines stage and slot: stage 2 with index 3 gives (2 - 1) *
                        // 3 + 3 - 1 = 5. That entry's recommendation is restored from RecommendEx
                        // and its failure count zeroed.
                        voidClash.Recommend[bossIndex] = voidClash.RecommendEx[bossIndex];
                        voidClash.Recommend = voidClash.Recommend;
                        voidClash.Failure[bossIndex] = 0;
                        voidClash.Failure = voidClash.Failure;

                        voidClash.AddVoidClashNewLevel(index, 5, args.QueryInt("level", 0));
                        // The added score is level times 15000; level 4 adds 60000. The rank
                        // insert and the zone message happen only when SetVoidClashNewScore
                        // returns true.
                        int score = 15000;
                        int addValue = args.QueryInt("level", 0) * score;
                        if (voidClash.SetVoidClashNewScore(index, addValue))
                        {
                            await SingleComponent<ThemeComponent>.Instance.TryInsertRankAsync(player.Role, voidClash,
                                voidClash.GetVoidClashMaxScore(), handler.RankDate);
                            await Api.Zone.SendZone(voidClash.StartTime, 12020, new DData(
                                "guid", player.Role.Guid,
                                "v", voidClash.GetVoidClashMaxScore(),
                                "id", voidClash.ID));
                        }
                    }

                    break;
                }
                case "engramforgelevel":
                {
                    // ForgeLevel is stored one below the requested "lv".
                    player.Role.EngramForgeInfo.ForgeLevel = args.QueryInt("lv", 0) - 1;
                    break;
                }
                case "destinyarenateam":
                {
                    player.Role.DestinyArenaInfo.QuickTeam();
                    break;
                }
                case "destinyarena_clearrecord":
                {
                    // Clears this player's log records under the "p25" key.
                    Api.LogRecord.Clear("p25", player.Guid, false);
                    break;
                }
                case "destinyarena_cleardata":
                {
                    player.Role.DestinyArenaInfo.Clear();
                    player.Role.DestinyArenaCupInfo.Clear();
                    break;
                }
                case "engramforgebattlelevel":
                {
                    player.Role.EngramForgeInfo.BattleLevel = args.QueryInt("lv", 0);
                    break;
                }
                case "engramforgeitemlevel":
                {
                    // An unknown iid leaves the case. Levels 1 to 5 map to stars with no
                    // awakening; above 5, stars stay at 5 and the rest becomes awakening. Example:
                    // lv 8 gives 5 stars and awake 3.
                    EngramForgeItemEns item = player.Role.EngramForgeItems.Get(args.QueryLong("iid", 0));
                    if (null == item)
                    {
                        break;
                    }

                    item.Star = 1;
                    item.Awake = 0;
                    int lv = args.QueryInt("lv", 0);
                    if (lv > 5)
                    {
                        item.Star = 5;
                        item.Awake = lv - 5;
                        break;
                    }

                    item.Star = lv;
                    break;
                }
                case "engramforgeclear":
                {
                    // Slots are emptied and attributes refreshed before the items themselves are
                    // cleared.
                    player.Role.EngramForgeInfo.ClearAllEquipSlots();
                    player.Role.CultivateData.RefreshEngramForgeItemAttr();
                    player.AddExtraMessage(11, (long)ExtraType.EngramForge);
                    player.Role.EngramForgeItems.Clear();
                    break;
                }
                case "unbind":
                {
                    // The unbind result from the login component is returned as this command's
                    // response.
                    return await LoginComponentSystem.CMD_G2L_UNBIND_ROLE(SingleComponent<LoginComponent>.Instance, player.Role);
                }
            }

            return await ResponseUtil.SuccessTask();
        }


        /// <summary>
        /// With "all", every tutorial type is marked done. Then each unlock config flagged as a
        /// tutorial whose type the player has unlocked is run through DoUnlock. Any other key marks
        /// just that one type.
        /// </summary>
        public static void SetTutorial(Player player, string key)
        {
            if (key == "all")
            {
                Dictionary<string, TutorialTypeNode> dic = TutorialMgr.Instance.GetAllType();
                foreach (KeyValuePair<string, TutorialTypeNode> kvp in dic)
                {
                    player.SetTutorials(kvp.Key);
                }

                IConfig[] array = UnlockConfigCategory.Instance.GetAll();
                foreach (UnlockConfig a in array)
                {
                    if (a.IsTutorial && player.IsUnlock(a.UnlockType))
                    {
                        player.Role.DoUnlock(a.UnlockType);
                    }
                }
            }
            else
            {
                player.SetTutorials(key);
            }
        }

        /// <summary>
        /// Maps the key to its type key and unsets it. Two specific keys also unset a daily-first
        /// story record.
        /// </summary>
        private void ResetTutorial(Player player, string key)
        {
            player.Profile.SetTutorials(TutorialMgr.Instance.GetTypeKey(key), false);
            if (key == "Narcissus")
            {
                player.SetRecord(DailyFirstType.Story, 13009, false);
            }
            else if (key == "DollyAfter")
            {
                player.SetRecord(DailyFirstType.Story, 14005, false);
            }
        }

        private void DailyActive(Player player, int num)
        {
            player.Role.AddDailyActive(num);
        }

        /// <summary>
        /// The config is fetched with true; a disabled config leaves the unlock state unchanged.
        /// </summary>
        private void LockSystem(Player player, int unlockKind)
        {
            var config = SingleComponent<UnlockHelper>.Instance.GetConfig(unlockKind, true);
            if (config.Disable)
            {
                return;
            }

            player.SetUnlock(unlockKind, false);
        }

        /// <summary>
        /// Spends the whole gold and unit exp balances through the normal spend calls with "GM" as
        /// the reason.
        /// </summary>
        private void ClearCurrency(Player player)
        {
            player.Role.UseGold(player.Profile.Gold, "GM");
            player.Role.UseUnitExp(player.Profile.UnitExp, "GM");
        }

        private void ClearDiamond(Player player)
        {
            // The diamond balance is cast to int before being spent.
            player.UseDiamond((int)player.Profile.Diamond, "GM");
        }

        private void ResetTeamPresets(Player player)
        {
            // The indexes are copied first so TeamPresets is not changed while its Values are
            // being enumerated.
            List<string> indexs = new List<string>(player.Role.TeamPresets.Count);
            foreach (var v in player.Role.TeamPresets.Values)
            {
                indexs.Add(v.Index);
            }

            foreach (var index in indexs)
            {
                player.Role.TeamPresets.Remove(index);
            }
        }

        private void QuickExplore(Player player, int hour)
        {
            // hour 0 or below gives 7200 seconds; hour 3 gives 10800 seconds.
            int val = hour <= 0 ? 7200 : hour * 3600;
            player.Role.ExploreQuick(val, "GM");
        }

        private async ETTask JumpMapLevel(Player player, DData args)
        {
            int level = args.QueryInt("level", 0);
            bool isReward = args.QueryBoolean("isReward", false);
            await JumpMapLevel(player, level, isReward);
        }

        /// <summary>
        /// level is a total count across chapters. The first chapter with level at most PreLevelNum
        /// + LevelNum takes it, at level - PreLevelNum. Example: PreLevelNum 20 and LevelNum 30 put
        /// level 35 at chapter 2, level 15. Past the last chapter, the last chapter's final level
        /// is used.
        /// </summary>
        public static async ETTask JumpMapLevel(Player player, int level, bool isReward = false)
        {
            level = UnityEngine.Mathf.Max(1, level);
            int beginC = player.Role.Profile.BattleChapter;
            int beginL = player.Role.Profile.BattleLevel;
            int prePassLevel = player.TotalPassLevel;
            for (int i = 1; i <= SingleComponent<LevelHelper>.Instance.MaxBattleChapter; ++i)
            {
                var config = ChapterConfigCategory.Instance.Get(i);
                if (null != config)
                {
                    if (level <= config.PreLevelNum + config.LevelNum)
                    {
                        player.Profile.SetBattleChapter(i, level - config.PreLevelNum, false);
                        break;
                    }

                    if (i == SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
                    {
                        int maxLevel = SingleComponent<LevelHelper>.Instance.GetLevelNum(i);
                        player.Profile.SetBattleChapter(i, maxLevel, false);
                    }
                }
            }

            // Walks from the old position to the new one, chapter by chapter. Levels strictly
            // before the new BattleLevel are credited. When the new chapter is before the old one,
            // the loop does not run.
            int gold = 0;
            int exp = 0;
            for (int chapter = beginC; chapter <= player.Profile.BattleChapter; ++chapter)
            {
                // The first chapter starts at the old level and later chapters at 1. The final
                // chapter ends at the new level and others at their level count.
                level = chapter == beginC ? beginL : 1;
                var endLevel = chapter == player.Profile.BattleChapter
                    ? player.Profile.BattleLevel
                    : SingleComponent<LevelHelper>.Instance.GetLevelNum(chapter);
                while (level < endLevel)
                {
                    int chapter1 = chapter;
                    int goldValue = 0;
                    int expValue = 0;
                    int unitExpValue = 0;
                    goldValue = SingleComponent<LevelHelper>.Instance.GetLevelGold(chapter1, level);
                    expValue = SingleComponent<LevelHelper>.Instance.GetLevelExp(chapter1, level);
                    unitExpValue = SingleComponent<LevelHelper>.Instance.GetLevelUnitExp(chapter1, level);
                    // The base gold and exp from the level table are adjusted by the player's
                    // pass-level modifiers before use.
                    goldValue = player.GetPassLevelGold(goldValue);
                    expValue = player.GetPassLevelExp(expValue);
                    if (isReward)
                    {
                        player.AddUnitExp(unitExpValue, "GM", 1);
                    }

                    if (isReward)
                    {
                        player.AddExp(expValue, "GM", 1);
                    }

                    if (isReward)
                    {
                        player.AddGold(goldValue, "GM", 1);
                    }

                    gold += goldValue;
                    exp += expValue;
                    // Extra level items are given whether or not isReward is set.
                    List<ExtItem> items = SingleComponent<LevelHelper>.Instance.GetExtItems(chapter1, level);
                    if (null != items && items.Count > 0)
                    {
                        foreach (var v in items)
                        {
                            player.Role.GiveBonus(v.ItemId, v.Amount, "GM");
                        }
                    }

                    ++level;
                }
            }

            // Refreshes records that depend on the pass level once, after the whole walk.
            player.RefreshRecordRelative(GlobalAttrRequire.PassLevel);

            int curPassLevel = player.TotalPassLevel;
            // The chain stops at the first threshold crossed, so a jump from 0 to 20 grants only
            // the first unit.
            if (prePassLevel < 1 && curPassLevel >= 1)
            {
                player.AddUnit(13002, "指引");
            }
            else if (prePassLevel < 5 && curPassLevel >= 5)
            {
                player.AddUnit(92003, "指引");
            }
            else if (prePassLevel < 15 && curPassLevel >= 15)
            {
                int itemId = 40501;
                // This item is given only when the player holds none.
                if (player.GetItemNum(itemId) == 0)
                {
                    player.GiveBonus(itemId, 1, "指引");
                }
            }

            // Each of the four unlock types is checked in turn after the jump.
            await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, (int)UnlockType.Gem);
            await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, (int)UnlockType.Gun);
            await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, (int)UnlockType.Scheme);
            await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, (int)UnlockType.Chip);
        }

        private async ETTask JumpTower(Player player, DData args)
        {
            int level = args.QueryInt("level", 0);
            bool isReward = args.QueryBoolean("isReward", false);
            await JumpTower(player, level, isReward);
        }

        /// <summary>
        /// With isReward, TowerBonus runs for each level from the current TowerLevel up to level -
        /// 1. TowerLevel 3 with level 6 pays levels 3, 4 and 5. The rank stores level - 1.
        /// </summary>
        public static async ETTask JumpTower(Player player, int level, bool isReward = false)
        {
            if (isReward)
            {
                int beginLevel = player.Role.Profile.TowerLevel;
                if (level > beginLevel)
                {
                    for (int i = beginLevel; i < level; ++i)
                    {
                        TowerBonus(player, i);
                    }
                }
            }

            player.Profile.SetTowerLevel(level);
            await Api.Rank.TryInsertAsync(player.Role, RankType.Tower, level - 1);
        }

        private static void TowerBonus(Player player, int level)
        {
            // Each of the three reward amounts is granted only when it is positive.
            var gold = SingleComponent<LevelHelper>.Instance.GetTowerRewardNum(CommonConfig.TowerBattleGold, level);
            var dust = SingleComponent<LevelHelper>.Instance.GetTowerRewardNum(CommonConfig.TowerBattleDust, level);
            var unitExp = SingleComponent<LevelHelper>.Instance.GetTowerRewardNum(CommonConfig.TowerBattleUnitExp, level);
            if (gold > 0)
            {
                player.AddGold(gold, "黑潮之路", 0);
            }

            if (dust > 0)
            {
                player.GiveBonus(ItemConstId.Dust, dust, "黑潮之路");
            }

            if (unitExp > 0)
            {
                player.AddUnitExp(unitExp, "黑潮之路", 0);
            }

            // Looks up this level in map 50000 and adds at most one DestoryTower record, when any
            // of its details is a team fight.
            int mapId = 50000;
            var config = SingleComponent<LevelHelper>.Instance.GetLevel(mapId, level);
            for (int i = 0; i < config.Detail.Length; i++)
            {
                var detail = SingleComponent<LevelHelper>.Instance.GetDetail(mapId, config.Detail[i]);
                if (null != detail && detail.IsTeam)
                {
                    player.AddGlobalAttrRecord(GlobalAttrRequire.DestoryTower);
                    break;
                }
            }
        }

        /// <summary>
        /// The map id is 56000 + 1000 * (race - 1), so race 3 uses 58000. A non-positive level, a
        /// race not in RaceTowerOpenRaces, or a missing config ends the jump without changes.
        /// </summary>
        private async ETTask JumpRaceTower(Player player, DData args)
        {
            int race = args.QueryInt("race", 0);
            int level = args.QueryInt("level", 0);
            bool isReward = args.QueryBoolean("isReward", false);
            if (level <= 0 || !ListHelper.Contains(CommonConfig.RaceTowerOpenRaces, race))
            {
                return;
            }

            var config = SingleComponent<LevelHelper>.Instance.GetLevel(56000 + 1000 * (race - 1), level);
            if (null == config)
            {
                return;
            }

            if (isReward)
            {
                // The record stores cleared levels, so rewards start one above it. Record 4 with
                // level 8 pays levels 5, 6 and 7 and then stores 7.
                int beginLevel = player.GetRecord(RecordType.RaceTower, race) + 1;
                if (level > beginLevel)
                {
                    for (int i = beginLevel; i < level; ++i)
                    {
                        var bonusConfig = SingleComponent<LevelHelper>.Instance.GetLevelBouns((LevelType)(56000 + 1000 * (race - 1)), i);
                        if (null != bonusConfig)
                        {
                            player.AddGold(bonusConfig.Gold, "势力塔", 0);
                            player.AddDiamond(bonusConfig.Diamond, "势力塔", 0);
                            player.AddUnitExp(bonusConfig.UnitExp, "势力塔", 0);
                            var bonuses = bonusConfig.GetBonusInfos();
                            player.GiveBonus(bonuses, "势力塔", 0);
                        }
                    }
                }
            }

            --level; //后端存储-1
            player.SetRecord(RecordType.RaceTower, race, level);
            await Api.Rank.TryInsertAsync(player.Role, RankType.RaceTowerBase + race - 1, level);
        }

        public static void UnlockShape(Player player)
        {
            // Adds every configured shape id to the player's container.
            ICollection<ShapesConfig> array = ShapesConfigCategory.Instance.Values;
            foreach (ShapesConfig a in array)
            {
                player.ShapeContainer.AddShape(a.Id);
            }
        }

        private async ETTask UnlockSystem(Player player, DData args)
        {
            int id = args.QueryInt("id", 0);
            // A non-null "array" list takes priority; otherwise the single "id" is used,
            // defaulting to 0.
            List<int> ids = args.QueryIntList("array", false);
            ids ??= new List<int>() { id };
            for (int i = 0; i < ids.Count; ++i)
            {
                await player.UnlockSystem(ids[i], true);
            }
        }

        private void SetVipLevel(Role role, DData args)
        {
            // The level is capped at the highest config id. Charge exp and level are zeroed in
            // both branches. A config's exp is then added, so the level comes out of the normal
            // exp path, and MingYu activity progress is cleared. With no config, for example level
            // 0, the charge stays at 0.
            int level = Math.Min(AdventureConfigCategory.Instance.MaxId, args.QueryInt("level", 0));
            var config = AdventureConfigCategory.Instance.Get(level);
            if (null == config)
            {
                role.Charge.Exp = 0;
                role.Charge.Level = 0;
                role.FixPlayerAttrs();
                Activity activity = role.GetActivity(ActivityType.ActivityMingYu);
                if (activity != null)
                {
                    activity.ClearProgress();
                }
            }
            else
            {
                role.Charge.Exp = 0;
                role.Charge.Level = 0;
                role.FixPlayerAttrs();
                role.AddAdventureExp(config.Exp    , "GM");
                Activity activity = role.GetActivity(ActivityType.ActivityMingYu);
                if (null != activity)
                {
                    activity.ClearProgress();
                }
            }
        }

        private void SetScoreDraw(Player player, DData args)
        {
            int accu = args.QueryInt("accu", 0);
            // The value is written only when "accu" is present, so a request without it leaves the
            // score unchanged.
            if (args.ContainsKey("accu"))
            {
                player.DrawInfo.AccuScore = accu;
            }
        }

        private void SetRelicAccuDraw(Player player, DData args)
        {
            int accu = args.QueryInt("accu", 0);
            // The completed-round record is accu divided by the last config's Count: Count 100
            // with accu 250 stores 2 rounds and 250 draws, and the accumulated record is reset to
            // 0.
            RelicDrawAccuConfig lastConfig = RelicDrawAccuConfigCategory.Instance.GetMax();
            int allDrawTimes = lastConfig.Count;
            int allDrawTaskComplete = accu / allDrawTimes;
            player.SetRecord(RecordType.RelicDrawAccuTimes, allDrawTaskComplete);
            player.SetRecord(RecordType.RelicDrawCount, accu);
            player.Profile.RelicDrawAccuRec = 0;
        }

        private void TryGenerateTasks(Player player, DData args)
        {
            // Each pass increments the daily refresh count before generating; num 0 does nothing.
            int count = args.QueryInt("num", 0);
            for (int i = 0; i < count; ++i)
            {
                player.Daily.RewardBoardRefreshTimes += 1;
                player.RewardBoard.GenerateTasks(false, false);
            }
        }

        /// <summary>
        /// Builds one proxy for the dist found from the current zone server, then pages the power
        /// ranking 800 records at a time. Page 0 covers ranks 1 to 800 and page 1 covers 801 to
        /// 1600. Each listed player with level 80 or more is sent a join action.
        /// </summary>
        private async ETTask GodFallGm(int num)
        {
            var serverConfig = App.GameServerConfig.GetZoneServer(DateMgr.Game.Now);
            int appId = serverConfig.AppId;
            // When there is no main dist config, the dist id falls back to 0.
            int distId = serverConfig.MainDistConfig?.DistId ?? 0;
            var proxy = SingleComponent<PlayServiceComponent>.Instance.GetHandler<GodFallServiceProxy>(
                AreaGodFallConfig.GetService(App.DistId, distId, GameWorld.I));
            int memberCount = 0;
            int times = 0;
            int count = 0;
            while (true)
            {
                RankRecord[] datas = await Api.Rank.QueryRecordsAsync(RankType.Power, times * 800 + 1, 800, 0);
                if (datas != null)
                {
                    count += datas.Length;
                    foreach (var v in datas)
                    {
                        Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(v.Guid));
                        if (player != null && player.Level >= 80)
                        {
                            // The join runs as an action on that player with the shared proxy;
                            // memberCount counts actions sent, not joins completed.
                            player.SendAction(role => GodFallJoinAreaHandler(role, proxy), "GodFallGmJoin");
                            ++memberCount;
                            if (num != 0 && memberCount >= num)
                            {
                                break;
                            }
                        }
                    }

                    if (num != 0 && memberCount >= num)
                    {
                        break;
                    }
                }

                // A null or short page means the ranking is exhausted; the inner break for num is
                // matched by the outer check above.
                if (datas == null || datas.Length < 800)
                {
                    break;
                }

                ++times;
            }

            Log.Error($"神陨自动参加GM命令处理完成，共处理玩家数量：{memberCount}");
        }

        internal static async ETTask GodFallJoinAreaHandler(Role role, GodFallServiceProxy proxy)
        {
            // JoinTime is zeroed before the join request.
            role.GodFallInfo.JoinTime = 0;
            await proxy.JoinArea(role);
        }

        /// <summary>
        /// Only reset_dailyboss does work on the zone side; any other type returns success.
        /// </summary>
        public override async ETTask<DData> ProcessZone(DData args)
        {
            string type = args.QueryString("type", null);
            if (type == "reset_dailyboss")
            {
                await SingleComponent<ZoneDailyBossComponent>.Instance.ResetAsync();
            }

            return ResponseUtil.Success;
        }

        private void PostZoneDists(DData args)
        {
            // Posts under this command's class name, so the same command's ProcessDist receives
            // the args.
            SingleComponent<DebugComponent>.Instance.PostZoneDists(nameof(role_oper), args);
        }

        /// <summary>
        /// Only godfallgmarea is handled; any other type is logged and still returns success.
        /// </summary>
        public override async ETTask<DData> ProcessDist(DData args)
        {
            string type = args.QueryString("type", null);
            if (type == "godfallgmarea")
            {
                GodFallGm(args.QueryInt("num", 0)).Coroutine();
            }
            else
            {
                Log.Error($"{nameof(role_oper)}.{nameof(ProcessDist)}未支持指令：{args.Query("type")}");
            }

            return await ResponseUtil.SuccessTask();
        }
    }
}
