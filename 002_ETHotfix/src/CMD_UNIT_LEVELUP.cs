/*
 * Raises one unit's level by lv steps and charges gold, unit experience and item 1239. All checks
 * run first. The unit must exist, must not be IsPartEx, must be developable, must not link to
 * another unit, must not be in resonance and must not be a castle. Hero units are gated by an
 * upgrade type from the level config. Other units have lv clamped to their quality's level cap.
 * Resources are spent, the level raised and growth refreshed only after every cost check passes.
 * Notifications and record, task and unlock bookkeeping follow.
 */
using System.Linq;
using System;
using DATA;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
  public class CMD_UNIT_LEVELUP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_UNIT_LEVELUP;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            DData resDb = new DData();

            long iid = args.QueryLong("iid");
            int lv = args.QueryInt("lv");

            bool isQuick = args.QueryBoolean("isQuick", false);
            if (!role.ContainsUnit(iid))
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }
            var card = role.GetUnit(iid);

            if (card.IsPartEx())
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!card.CanDevelop())
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Link is the iid this unit is linked to. A unit that links to another cannot be
            // levelled on its own.
            if (card.Link > 0)
            {
                return ResponseUtil.CommonError("Unit_Linked");
            }

            if (role.ResonanceInfo.CheckUnit(iid))
            {
                return ResponseUtil.CommonError("Unit_ResonateTip");
            }

            UnitGrowConfig growConfig = card.GrowConfig();
            bool hero = card.IsHero();
            int upType = 0;
            if (card.Config().UnitType == UnitType.Castle)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (hero)
            {
                // The effective resonance level is passed in, so the same hero can get a different
                // upgrade type depending on the resonance state.
                var unitLevel = role.ResonanceInfo.GetEffectiveUnitLevel();
                upType = UnitLvConfigCategory.Instance.GetUpgradeType(card.UnitId, card.Level, card.Quality, card.Config().UnitType, unitLevel);
                // Types 2, 3 and 4 are refused with their own tips. Type 0 and type 1 go on, and
                // type 1 is later logged as a breakthrough.
                switch (upType)
                {
                    case 2:
                        return ResponseUtil.CommonError("Unit_Level_QualityUp");
                    case 3:
                        return ResponseUtil.CommonError("Unit_Need_Resonate");
                    case 4:
                        return ResponseUtil.CommonError("Unit_Max_Level");
                    default:
                        break;
                }
                // Heroes are not clamped here, so lv is range-checked directly. The upper bound
                // stops card.Level + lv from overflowing int.
                if (lv <= 0 || lv > int.MaxValue - card.Level)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
                // Keeps the highest level ever reached per UnitId. For example, with a stored 40,
                // Level 38 and lv 5, the record becomes 43.
                int curValue = role.GetRecord(RoleRecordType.RoleHeroLevel,card.UnitId);
                if(card.Level + lv > curValue)
                {
                    role.SetRecord(RoleRecordType.RoleHeroLevel,card.UnitId, card.Level + lv);
                }
                DA.LogUnit(role.Player, card, 3, 1, "单位升级",0);
            }
            else
            {
                int levelMax = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(card.UnitId, ((int)card.Quality));
                // Clamps the request to what the quality cap allows. For example, with cap 60,
                // Level 55 and lv 10, lv becomes 5. A result of zero or less, which covers a unit
                // already at the cap and a non-positive request, is refused.
                lv = UnityEngine.Mathf.Min(lv, levelMax - card.Level);
                if (lv <= 0)
                {
                    return ResponseUtil.CommonError("Unit_Max_Level");
                }
            }

            if (growConfig == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // All three costs come from the unit type, the current level and the step count. This
            // uses lv after any clamping above.
            int upgradeCostExp = SingleComponent<UnitHelper>.Instance.GetUpgradeCostExp(role.Player, (int)card.Config().UnitType, card.Level, lv);
            int upgradeCostGold = SingleComponent<UnitHelper>.Instance.GetUpgradeCostGold(role.Player, (int)card.Config().UnitType, card.Level, lv);
            int upgradeCostHeroDust = SingleComponent<UnitHelper>.Instance.GetUpgradeCostDust(role.Player, (int)card.Config().UnitType, card.Level, lv);

            // Every cost is checked before anything is spent, so a shortage leaves gold,
            // experience and items unchanged.
            if (!role.CheckGold(upgradeCostGold))
            {
                return ResponseUtil.CommonError(TipKey.NotEnough_Gold);
            }
            if (!role.CheckUnitExp(upgradeCostExp))
            {
                return ResponseUtil.CommonError(TipKey.NotEnough_UnitExp);
            }

            if (upgradeCostHeroDust > 0 && role.GetItemNum(1239) < upgradeCostHeroDust)
            {
                return ResponseUtil.CommonError(TipKey.NotEnough_HeroDust);
            }

            role.UseGold(upgradeCostGold, "单位升级");
            role.UseUnitExp(upgradeCostExp, "单位升级");
            role.CostItem(1239, upgradeCostHeroDust, "单位升级");

            // The old level is kept for the hero gift-pack check, which compares the level before
            // and after the upgrade.
            int oldLv = card.Level;
            card.Level += lv;
            // Growth is recomputed from the new level. The unit that links to this one is
            // refreshed below, because its growth depends on this card.
            card.RefreshGrow();

            role.AddExtraMessage(RoleNotifyType.NOTIFY_UNIT_GROW_CHG, card.IID);

            if (card.Linked > 0) // 相依者 自己的影响了另一方
            {
                var linkedUnit = card.Domain.GetUnit(card.Linked);
                if (linkedUnit != null)
                {
                    linkedUnit.RefreshGrow();
                    role.AddExtraMessage(RoleNotifyType.NOTIFY_UNIT_GROW_CHG, linkedUnit.IID);
                }
            }

            // Resonance level is only recomputed when the card's quality is Orange or above.
            if (card.Quality.IsQualityGreaterOrEqual(Quality.Orange))
            {
                role.RefreshResonateLevel();
            }

            LogUtil.UnitLevelUp(role.Player, card, card.Level, lv, upType == 1);
            if (upType == 1)
                DA.LogUnit(role.Player, card, 5, 1, "单位突破", 0);
            // Counters are split by unit type. Heroes, Amplifiers and all other types fall into
            // the default branch.
            switch (card.Config().UnitType)
            {
                case UnitType.Castle:
                    role.AddRecord(RoleRecordType.CASTLE_CARD_LEVEL_UP_ALL, 1);
                    role.SetMaxRecord(RoleRecordType.CASTLE_CARD_LEVEL_UP_MAX, card.Level);
                    break;
                case UnitType.Army:
                    role.AddRecord(RoleRecordType.ARMY_CARD_LEVEL_UP_ALL, 1);
                    role.SetMaxRecord(RoleRecordType.ARMY_CARD_LEVEL_UP_MAX, card.Level);
                    break;
                default:
                {
                    if (hero)
                    {
                        role.AddRecord(RoleRecordType.HERO_CARD_LEVEL_UP_ALL, 1);
                        // The gift push and the Develop unlock run only when SetMaxRecord reports
                        // true for the hero maximum. The unlock is awaited before the reply is
                        // built.
                        if (role.SetMaxRecord(RoleRecordType.HERO_CARD_LEVEL_UP_MAX, card.Level))
                        {
                            SingleComponent<GiftPackComponent>.Instance.TryPushHeroLevelOnce(role, card, oldLv, card.Level);

                            await SingleComponent<UnlockHelper>.Instance.DoUnlock(role.Player, (int)UnlockType.Develop);
                        }
                        switch (card.Config().UnitType)
                        {
                            case UnitType.Charger:
                                role.SetMaxRecord(RoleRecordType.HERO_I_CARD_LEVEL_UP_MAX, card.Level);
                                break;
                            case UnitType.Guard:
                                role.SetMaxRecord(RoleRecordType.HERO_II_CARD_LEVEL_UP_MAX, card.Level);
                                break;
                            default:
                                break;
                        }
                        // Daily task progress counts one per hero upgrade request, whatever the
                        // value of lv.
                        role.AddDailyTaskProg(DailyTaskType.Unit_Develop_Hero, 1);
                    }
                    else if (card.Config().UnitType == UnitType.Amplifier)
                    {
                        role.AddRecord(RoleRecordType.TOTEM_CARD_LEVEL_UP_ALL, 1);
                        role.SetMaxRecord(RoleRecordType.TOTEM_CARD_LEVEL_UP_MAX, card.Level);
                    }
                    else
                    {
                        role.AddRecord(RoleRecordType.SUB_CARD_LEVEL_UP_ALL, 1);
                        role.SetMaxRecord(RoleRecordType.SUB_CARD_LEVEL_UP_MAX, card.Level);
                    }
                }
                break;
            }
            // On success the reply is an empty DData.
            return resDb;
        }
    }
}
