/*
 * Runs GM commands against a player's units, choosing the action from the "type" argument:
 * clearing units or parts, adding unit experience, granting every unit, setting castle, unit,
 * quality, holy item and resonance levels, running debug draws, and setting draw counters and
 * records. Most branches hand off to a helper that edits the player's data and then queues extra
 * messages so the client refreshes. Unknown types do nothing, and every branch that does not
 * return early, including those that find no unit, ends with the same success response. The two
 * part_ex commands return an error response instead of acting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ETModel;
using System.Linq;

namespace ETHotfix
{
    public class unit_oper : IGMCommand
    {
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString($"type");
            switch(type)
            {
                case "clear_unit":
                    {
                        ClearUnit(player);
                    }
                    break;
                case "clear_part":
                    {
                        ClearPart(player);
                    }
                    break;
                case "part_ex_reset":
                    {
                        return ResponseUtil.CommonError("新组件Debug仅限日版渠道使用");
                    }
                case "part_ex_forge_level":
                    {
                        return ResponseUtil.CommonError("新组件Debug仅限日版渠道使用");
                    }
                case "unit_exp":
                    {
                        UnitExp(player);
                    }
                    break;
                case "unit_gain":
                    {
                        GainAllUnit(player, args.QueryBoolean($"includePart", true));
                    }
                    break;
                case "castle_lv":
                    {
                        SetCastleLevel(player, args);
                    }
                    break;
                case "unit_lv":
                    {
                        SetUnitLevel(player, args);
                    }
                    break;
                case "set_unit_quality":
                    {
                        SetUnitQuality(player, args);
                    }
                    break;
                case "unit_holy_item_lv":
                    {
                        SetUnitHolyItemLevel(player, args);
                    }
                    break;
                case "resonate_lv":
                    {
                        SetResonateLevel(player, args);
                    }
                    break;
                case "resonate_step":
                    {
                        SetResonateLevelStep(player, args);
                    }
                    break;
                case "draw_none":
                    {
                        // Draw commands treat a missing, zero or negative times as a single draw.
                        int times = args.QueryInt("times", 0);
                        bool isaccu = args.QueryBoolean("isaccu", false);
                        if(times <= 0)
                        {
                            times = 1;
                        }
                        SingleComponent<DrawHelper>.Instance.Debug_Draw(times, DrawType.None, UnitRace.None, isaccu);
                    }
                    break;
                case "draw_normal":
                    {
                        int times = args.QueryInt("times", 0);
                        if(times <= 0)
                        {
                            times = 1;
                        }
                        SingleComponent<DrawHelper>.Instance.Debug_DrawNormal(times);
                    }
                    break;
                case "draw_score":
                    {
                        int times = args.QueryInt("times", 0);
                        if(times <= 0)
                        {
                            times = 1;
                        }
                        SingleComponent<DrawHelper>.Instance.Debug_DrawScore(times);
                    }
                    break;
                case "draw_friend":
                    {
                        int times = args.QueryInt("times", 0);
                        if (times <= 0)
                        {
                            times = 1;
                        }
                        SingleComponent<DrawHelper>.Instance.Debug_DrawFriend(times);
                    }
                    break;
                case "draw_raceaccu":
                    {
                        int times = args.QueryInt("times", 0);
                        int race = args.QueryInt("race", 0);
                        if (times <= 0)
                        {
                            times = 1;
                        }
                        // A race of 0 or below is replaced by 2 before the cast to UnitRace.
                        if (race <= 0)
                        {
                            race = 2;
                        }
                        SingleComponent<DrawHelper>.Instance.Debug_RaceDrawAccu(times, (UnitRace)race);
                    }
                    break;
                case "usesoulstone":
                    {
                        int times = args.QueryInt("times", 0);
                        int race = args.QueryInt("race", 0);
                        bool special = args.QueryBoolean("special", false);
                        if (times <= 0)
                        {
                            times = 1;
                        }
                        if (race <= 0)
                        {
                            race = 2;
                        }
                        if (special)
                        {
                            SingleComponent<DrawHelper>.Instance.Debug_SpecialSoulStone(times, (UnitRace)race);
                        }
                        else
                        {
                            SingleComponent<DrawHelper>.Instance.Debug_SoulStone(times, (UnitRace)race);
                        }
                    }
                       
                    break;
                case "unit_awaken":
                    {
                        int lv = args.QueryInt("lv", 0);
                        long iid = args.QueryLong("iid", 0);
                        var unit = player.GetUnit(iid);
                        // A missing unit ends the branch and still returns success.
                        if (unit == null)
                            break;
                        // The awaken level is stored without range checks; the unit is refreshed,
                        // and when Linked is positive the linked unit found through the unit's
                        // domain is refreshed too.
                        unit.Awaken = lv;
                        unit.RefreshAwaken();
                        if(unit.Linked > 0)
                        {
                            var linkedUnit = unit.Domain.GetUnit(unit.Linked);
                            if (linkedUnit == null)
                                break;
                            linkedUnit.RefreshAwaken();
                        }
                    }
                    break;
                case "setdrawtimes":
                    {
                        int times = args.QueryInt("times", 0);
                        // Stores times as given, so a missing argument sets the total to 0.
                        player.DrawInfo.TotalNormalTimes = times;
                    }
                    break;
                case "setdrawtimes_normal":
                    {
                        int times = args.QueryInt("times", 0);
                        // A times of 0 restores a fixed default (20 here, 200 and 500 in the next
                        // two branches); any other value, negatives included, is stored as given.
                        if(times == 0)
                        {
                            player.DrawInfo.GuardNormalTimes = 20;
                        }
                        else
                        {
                            player.DrawInfo.GuardNormalTimes = times;
                        }
                    }
                    break;
                case "setdrawtimes_sss":
                    {
                        int times = args.QueryInt("times", 0);
                        if(times == 0)
                        {
                            player.DrawInfo.OrangeSSSNormalTimes = 200;
                        }
                        else
                        {
                            player.DrawInfo.OrangeSSSNormalTimes = times;
                        }
                    }
                    break;
                case "setdrawtimes_dimming":
                    {
                        int times = args.QueryInt("times", 0);
                        if(times == 0)
                        {
                            player.DrawInfo.DimmingNormalTimes = 500;
                        }
                        else
                        {
                            player.DrawInfo.DimmingNormalTimes = times;
                        }
                    }
                    break;
                case "reset_specialdraw":
                    {
                        int times = args.QueryInt("times", 0);
                        // Sets the three special soul draw records to false.
                        player.SetRecord((int)RecordType.DrawSoulStoneRecord, false);
                        player.SetRecord((int)RecordType.DrawSoulSoulRecord, false);
                        player.SetRecord((int)RecordType.DrawLeavingSoulRecord, false);
                    }
                    break;

            }
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Walks the container's keys, taking equipment off each unit, then removes the unit unless
        /// its type is castle, turret, army or armor, it is in the normal team, or it is in
        /// resonance. Afterwards the team and resonance level are refreshed, since removed units
        /// may have filled either.
        /// </summary>
        void ClearUnit(Player player)
        {
            List<string> keys = player.UnitContainer.MutableKeys;
            for(int i = 0; i < keys.Count; i++)
            {
                var unit = player.UnitContainer.GetUnit(keys[i]);
                if (unit == null)
                    continue;
                UnitType type = unit.Config().UnitType;

                 //脱下装备
                var equips = unit.GetEquipIIDs();
                if (equips != null)
                {
                    foreach (var iid in equips)
                    {
                        if (iid <= 0)
                            continue;
                        player.TakeOffEquip(iid);
                    }
                }
                
                // Equipment comes off before the type checks, so castles and parts lose their
                // equipment even though they are kept.
                if (type == UnitType.Castle)
                    continue;
                
                if (type == UnitType.Turret)
                    continue;

                if (type == UnitType.Army)
                    continue;
                if (type == UnitType.Armor)
                    continue;

                TeamEns team = player.Role.GetTeam((int)TeamType.Normal);

                // Membership in the normal team or in resonance keeps the unit.
                bool isHave = team.HasUnit(unit.IID) || player.ResonanceInfo.UnitInResonance(unit.IID);

                if (isHave)
                    continue;

               player.RemoveUnit(unit.IID, "GM"); 
            }

            //检查编队首个位置是否为空
            player.Role.TeamUpWhenEmpty();
            //刷新共鸣等级
            player.Role.RefreshResonateLevel(true);
        }

        /// <summary>
        /// Removes turret, army and armor units that are not in the normal team; other types and
        /// team members stay. Unlike ClearUnit, it neither takes off equipment nor checks
        /// resonance.
        /// </summary>
        void ClearPart(Player player)
        {
            foreach (UnitEns unit in player.UnitContainer.Values)
            {
                UnitType type = unit.Config().UnitType;
                if (type != UnitType.Turret && type != UnitType.Army && type != UnitType.Armor)
                    continue;

                TeamEns team = player.Role.GetTeam((int)TeamType.Normal);
                
                if(!team.HasUnit(unit.IID))
                {
                    player.RemoveUnit(unit.IID, "GM");
                }
            }
        }

        void UnitExp(Player player)
        {
            // Each call adds 10 to the power 8, i.e. 100000000 unit experience, then queues the
            // UnitExp message.
            player.Role.Profile.UnitExp += (int)Mathf.Pow(10, 8);
            player.AddExtraMessage((int)ExtraMsgType.UnitExp);
        }

        /// <summary>
        /// A positive iid changes that unit only and also triggers the unlock checks; otherwise
        /// every unit goes through SetUnityQuality, which skips non-hero units and does no unlocks.
        /// </summary>
        void SetUnitQuality(Player player, DData args)
        {
            int quality = args.QueryInt("quality", 0);
            long iid = args.QueryLong("iid", 0);
            if (iid > 0)
            {
                UnitEns unit = player.GetUnit(iid);
                if(unit == null)
                {
                    return;
                }

                // Quality 0 selects the unit's maximum quality and negatives become 0, e.g. -1
                // sets quality 0.
                if (quality == 0)
                {
                    quality = unit.MaxQuality();
                }
                else if (quality < 0)
                {
                    quality = 0;
                }
                player.Role.SetUnitQuality(unit, quality);

                //派出统领的等级进度确保当前的品质
                if (unit.Config().UnitType == UnitType.Guard)
                {
                    //检查当前进度
                    if (player.GetRecord((int)RecordType.PictureToQuality, unit.UnitId).IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord((int)RecordType.PictureToQuality, unit.UnitId, unit.Quality);
                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }
                //统一军魂
                else if (unit.Config().UnitType == UnitType.Charger)
                {
                    //检查当前进度
                    if (player.GetRecord((int)RecordType.ChangerPictureToQuality, unit.UnitId).IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord((int)RecordType.ChangerPictureToQuality, unit.UnitId, unit.Quality);
                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }
                // Reaching maximum quality on a Demigod or Darkin unit triggers the DemigodUnitAll
                // unlock if still locked; the unlock task is started with Coroutine and not
                // awaited.
                if (unit.IsMaxQuality())
                {
                    if (unit.Config().UnitRace == UnitRace.Demigod || unit.Config().UnitRace == UnitRace.Darkin)
                    {
                        if (!player.IsUnlock((int)UnlockType.DemigodUnitAll))
                        {
                            player.DoUnlock((int)UnlockType.DemigodUnitAll).Coroutine();
                        }
                    }
                }
                // Orange or higher triggers UnlockQuality1 when still locked.
                if (!player.IsUnlock((int)UnlockType.UnlockQuality1) && unit.Quality.IsQualityGreaterOrEqual((int)Quality.Orange))
                {
                    player.DoUnlock((int)UnlockType.UnlockQuality1).Coroutine();
                }
            }
            else
            {
                //全图鉴
                foreach (UnitEns unit in player.Role.UnitContainer.Values)
                {
                    SetUnityQuality(player, unit, quality);
                }
            }
            // Runs on both the single-unit and all-unit paths after qualities change.
            if (player.IsUnlockResonanceMax())
            {
                player.Role.ResonanceInfo.RefreshLevelLimit();
            }
            
        }

        /// <summary>
        /// Applies the same quality mapping and record updates as the single-unit path, but only to
        /// units whose config IsHero; other units are left unchanged.
        /// </summary>
        public static void SetUnityQuality(Player player, UnitEns unit, int quality)
        {
            if (unit.Config().IsHero)
            {
                int cur_q = quality;
                if (cur_q == 0)
                {
                    cur_q = unit.MaxQuality();
                }
                else if (cur_q < 0)
                {
                    cur_q = 0;
                }
                player.Role.SetUnitQuality(unit, cur_q);

                //派出统领的等级进度确保当前的品质
                if (unit.Config().UnitType == UnitType.Guard)
                {
                    //检查当前进度
                    if (player.GetRecord((int)RecordType.PictureToQuality, unit.UnitId).IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord((int)RecordType.PictureToQuality, unit.UnitId, unit.Quality);
                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }
                //统一军魂
                else if (unit.Config().UnitType == UnitType.Charger)
                {
                    //检查当前进度
                    if (player.GetRecord((int)RecordType.ChangerPictureToQuality, unit.UnitId).IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord((int)RecordType.ChangerPictureToQuality, unit.UnitId, unit.Quality);
                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }
            }
        }

        /// <summary>
        /// Grants one of every enabled, non-summon unit config whose race is not above
        /// UnitRace.Off. Guard, Charger and Amplifier configs must be heroes or have an Id above
        /// 90001, e.g. a non-hero Guard with Id 90001 is skipped; Army, Armor and Turret skip the
        /// listed ids; configs of other types are not granted. With includePart false, part types
        /// are skipped before any other test.
        /// </summary>
        public static void GainAllUnit(Player player, bool includePart = true)
        {
            foreach (int id in UnitConfigCategory.Instance.Keys)
            {
                UnitConfig config = UnitConfigCategory.Instance.Get(id);
                if (!includePart && config.UnitType.IsPart())
                    continue;
                if (config.UnitRace > UnitRace.Off)
                    continue;
                if (config.Disable || config.IsSummon)
                    continue;

                UnitType type = config.UnitType;
                if (type == UnitType.Guard || type == UnitType.Charger || type == UnitType.Amplifier)
                {
                    if (!config.IsHero && config.Id <= 90001)
                        continue;
                    player.GiveBonus(id, 1, "GM", 1);
                }
                else if (type == UnitType.Army)
                {
                    if (config.Id == 91001 || config.Id == 91004 || config.Id == 91007 || config.Id == 91011 || config.Id == 91011)
                        continue;
                    player.GiveBonus(id, 1, "GM", 1);
                }
                else if (type == UnitType.Armor)
                {
                    if (config.Id == 93003)
                        continue;
                    player.GiveBonus(id, 1, "GM", 1);
                }
                else if (type == UnitType.Turret)
                {
                    if (config.Id == 92005 || config.Id == 92008 || config.Id == 92009)
                        continue;
                    player.GiveBonus(id, 1, "GM", 1);
                }
            }
            // Part attributes are recalculated once after all grants, and a single PartEx message
            // carrying the orange and red flags is queued.
            player.Role.CultivateData.RefreshPartAddtionAttr();
            player.AddExtraMessage((int)ExtraMsgType.PartEx, (long)(PartQualityFlag.Orange | PartQualityFlag.Red));
        }

        void SetCastleLevel(Player player, DData args)
        {
            // lv and exp default to 0 and false when absent.
            int level = args.QueryInt($"lv", 0);
            bool isExp = args.QueryBoolean("exp", false);
            SetCastleLevel(player, level, isExp);
        }

        /// <summary>
        /// Exp mode changes only the castle's Exp, capped one below the player's NextExp so no
        /// level-up happens. Level mode grants the configured reward for each level passed on the
        /// way up, then sets the level, clears Exp and runs the level-up follow-ups; a lower target
        /// grants nothing because the loop does not run.
        /// </summary>
        public static void SetCastleLevel(Player player, int level, bool isExp = false)
        {
            foreach(UnitEns unit in player.Role.UnitContainer.Values)
            {
                UnitConfig config = unit.Config();
                if (config.UnitType == UnitType.Castle)
                {
                    int curFortLevel = unit.Level;
                    if (isExp)
                    {
                        if(level == 0)
                        {
                            unit.Exp = player.NextExp - 1;
                        }
                        else
                        {
                            // Exp mode treats level as an exp value: with NextExp 1000, level 300
                            // sets Exp 300 and level 5000 sets 999; level 0 also gives 999.
                            unit.Exp = Mathf.Min(player.NextExp - 1, level);
                        }  
                    }
                    else
                    {
                        int begin_pre_level = unit.Level;
                        // Example: from level 5 to 8 the loop reads configs 6, 7 and 8; a level
                        // with no config grants nothing.
                        for (int i = begin_pre_level; i < level; i++)
                        {
                            var cfg = EnginePistonConfigCategory.Instance.Get(i + 1);
                            if (cfg != null)
                            {
                                if (cfg.Piston > 0)
                                    player.GiveBonus(1052, cfg.Piston, "堡垒升级");
                                if (cfg.Diamond > 0)
                                    player.GiveBonus(1002, cfg.Diamond, "堡垒升级");
                            }
                        }

                        unit.Level = level;
                        unit.Exp = 0;
                        player.Figure.Level = level;
                        player.RefreshNextExp();
                        // curFortLevel was captured before the change, so AfterLevelUp receives
                        // the old level.
                        player.AfterLevelUp(curFortLevel);
                        //更新任务成长属性
                        player.Role.UpdateTaskAppendBonus((int)TaskAppendAttrAdjustType.FortLevel, level);
                    }
                    // Both modes queue castle and unit refresh messages and recompute the unlocked
                    // slot count from the castle's current level.
                    player.AddExtraMessage((int)ExtraMsgType.CastleEx, unit.IID);
                    player.AddExtraMessage((int)ExtraMsgType.UnitEx, unit.IID);
                    // 刷新编队槽位数量
                    player.SetGlobalAttrRecord(GlobalAttrRequire.UnclokSite, UnitSlotConfigCategory.Instance.GetUnlockCount(unit.Level, player));
                }
            }
        }

        void SetUnitLevel(Player player, DData args)
        {
            int level = args.QueryInt($"lv", 0);
            long iid = args.QueryLong("iid", 0);
            // A positive iid targets one unit and leaves it alone if it is missing or in
            // resonance; otherwise each unit goes through the static overload.
            if(iid > 0)
            {
                UnitEns unit = player.GetUnit(iid);
                if(unit == null)
                {
                    return;
                }
                //共鸣期间不允许修改指挥官等级，军团长和元素塔的等级依赖指挥官等级
                if (player.ResonanceInfo.CheckUnit(iid))
                    return;
                SetUnitLevel(player, unit, level);
            }
            else
            {
                foreach (UnitEns unit in player.Role.UnitContainer.Values)
                {
                    //共鸣期间不允许修改指挥官等级，军团长和元素塔的等级依赖指挥官等级
                    if (player.ResonanceInfo.CheckUnit(iid))
                        return;
                    SetUnitLevel(player, unit, level);
                }
            }
        }

        /// <summary>
        /// Castles are skipped. Guard and Charger units are capped by the max level for their
        /// quality, other types by the castle level. Level 0 means the cap and larger values are
        /// clamped, e.g. cap 60 and level 80 gives 60; a negative level passes Math.Min unchanged.
        /// </summary>
        public static void SetUnitLevel(Player player, UnitEns unit, int level)
        {
            UnitConfig config = unit.Config();
            if (config.UnitType == UnitType.Castle)
                return;
            
            //玩家需要达到下一个解锁的最高品质试当前等级才能扩大上限
            int max = 0;
            UnitType type = config.UnitType;
            if(type == UnitType.Charger || type == UnitType.Guard)
            {
                max = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(unit.UnitId, unit.Quality);
            }
            else
            {
                max = player.Castle.Level;
            }
            if (level == 0)
            {
                level = max;
            }
            unit.Level = Math.Min(max, level);

            //信仰，光环等级也发生变化
            unit.RefreshGrow();
            //记录狂欢进度
            if (unit.IsHero())
            {
                // Hero units write their new level to the UnitLostProgAttack record and pass it to
                // the MaxLevel record.
                player.SetRecord((int)RecordType.UnitLostProgAttack, unit.UnitId, unit.Level);
                player.SetMaxRecord((int)RecordType.MaxLevel, unit.Level);
            }

            //橙级刷新共鸣
            if(unit.Quality.IsQualityGreater(Quality.Orange))
            {
                // Only qualities strictly above orange refresh the resonance level.
                player.Role.RefreshResonateLevel(true);
            }

            player.AddExtraMessage((int)ExtraMsgType.UnitEx, unit.IID);
        }
        
        /// <summary>
        /// 给玩家设置圣物卡的等级
        /// </summary>
        /// <param name="player"></param>
        /// <param name="args"></param>
        void SetUnitHolyItemLevel(Player player, DData args)
        {
            int holyLevel = args.QueryInt($"lv", 0);
            long iid = args.QueryLong("iid", 0);
            // A positive iid targets one unit; otherwise every unit is passed on, and
            // DoSetHolyItemLevelTask filters out castles and units without holy items.
            if (iid > 0)
            {
                UnitEns unit = player.GetUnit(iid);
                if (unit == null)
                {
                    return;
                }
                DoSetHolyItemLevelTask(player, unit, holyLevel);
            }
            else
            {
                foreach (UnitEns unit in player.Role.UnitContainer.Values)
                {
                    DoSetHolyItemLevelTask(player, unit, holyLevel);
                }
            }
        }

        /// <summary>
        /// 执行某单位角色圣物卡的等级设置的内部方法
        /// </summary>
        /// <param name="player"></param>
        /// <param name="unit"></param>
        /// <param name="level"></param>
        void DoSetHolyItemLevelTask(Player player, UnitEns unit, int level)
        {
            //基地剔除,该类型单位不拥有升级圣物系数
            UnitConfig config = unit.Config();
            if (config.UnitType == UnitType.Castle)
                return;

            // 检验单位当前可以升级到的圣物等级上限
            int max = HolyItemConfigCategory.Instance.GetHolyItemMaxLevelForUnit(unit.UnitId);

            //该单位未配置圣物，跳过
            if (max == 0)
                return;

            // Capping runs before the negative test, so a negative level still reaches removal;
            // e.g. with max 10, 15 becomes 10 and -1 removes the entry.
            if (level > max)
            {
                level = max;
            }

            //当设置等级小于0时，全部重置。其余按正常情况处理
            if(level < 0)
            {
                // Entries are keyed by the unit id converted to a string.
                player.Role.HolyItems.Remove(unit.UnitId.ToString());
            }
            else
            {
                player.Role.HolyItems.SetHolyItemLevel(unit.UnitId, level);
            }

            //通知前端刷新
            player.AddExtraMessage((int)ExtraMsgType.HolyItemInfo, unit.UnitId);
        }

        void SetResonateLevel(Player player, DData args)
        {
            int lv = args.QueryInt($"lv", 0);
            int step = args.QueryInt($"step", 0);
            // lv and step are passed unchanged and default to 0 when absent.
            player.Role.SetResonateMaxLevel(lv, step);
        }

        void SetResonateLevelStep(Player player, DData args)
        {
            int lv = args.QueryInt($"lv", 0);
            int step = args.QueryInt($"step", 0);
            // Makes the same call as SetResonateLevel, so resonate_lv and resonate_step differ
            // only in command name.
            player.Role.SetResonateMaxLevel(lv, step);
        }
    }
}
