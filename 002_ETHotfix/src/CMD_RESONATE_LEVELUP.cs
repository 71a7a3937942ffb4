/*
 * Handles message 2106, which raises the unit resonance level over a requested number of steps,
 * clamped to 1..1000. Each step either buys one energy step (UnitResLevelStep) or, once
 * ResonanceLevelRule reports the energy complete, also spends item 1239 and raises the level. Gold
 * and unit exp are charged on both kinds of step. A failure after some success ends the loop
 * quietly; on the first step it returns the matching error. If anything changed, slotted units are
 * refreshed and a level-change message is queued.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_LEVELUP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2106;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonanceMax())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            DData ret = new DData();

            // Refreshed first so the UnitLimitLevel checks below see the current cap.
            player.Role.ResonanceInfo.RefreshLevelLimit();
            int times = args.QueryInt("times");
            // Example: 0 or -5 runs one step, and 5000 runs at most 1000.
            if (times < 1)
            {
                times = 1;
            }
            else if (times > 1000)
            {
                times = 1000;
            }
            // Counts successful steps; with upTo 0 a failure returns an error having spent
            // nothing, otherwise earlier paid steps stay applied.
            int upTo = 0;
            for (int i = 0; i < times; i++)
            {
                int lv = player.ResonanceInfo.UnitLevel;
                UnitGrowFactorConfig cfg = UnitGrowFactorConfigCategory.Instance.GetConfig(lv, player.Role.ResonanceInfo.UnitResLevelStep);
                UnitGrowFactorConfig maxCfg = UnitGrowFactorConfigCategory.Instance.GetMax();

                // Stops at a frozen level, at the limit, at level 905, or when the current config
                // is the last one.
                if ((player.Role.ResonanceInfo.IsUnitLevelFrozen()) ||
                    (lv >= player.Role.ResonanceInfo.UnitLimitLevel || lv >= 905 || cfg.Id >= maxCfg.Id))
                {
                    if (upTo != 0)
                    {
                        break;
                    }
                    else
                    {
                        return ResponseUtil.CommonError("Unit_Resonate_Max_Level");
                    }
                }
                // The step-0 config must sit exactly at lv + 1 and within the limit.
                UnitGrowFactorConfig nextCfg = UnitGrowFactorConfigCategory.Instance.GetConfig(lv + 1, 0);
                if (nextCfg.Level != lv + 1 || nextCfg.Level > player.Role.ResonanceInfo.UnitLimitLevel)
                {
                    if (upTo != 0)
                    {
                        break;
                    }
                    else
                    {
                        return ResponseUtil.CommonError("Unit_Resonate_Max_Level");
                    }
                }

                int addId = nextCfg.Id - cfg.Id;
                int requireTimes = ResonanceLevelRule.GetRequiredEnergyTimes(lv);
                if (requireTimes <= 0)
                {
                    if (upTo != 0)
                    {
                        break;
                    }
                    else
                    {
                        return ResponseUtil.CommonError("Data_Error");
                    }
                }

                int stepNum = player.Role.ResonanceInfo.UnitResLevelStep;
                int needExp = SingleComponent<UnitHelper>.Instance.GetUpgradeCostExp(player, 2, cfg.Id, addId);
                int needGold = SingleComponent<UnitHelper>.Instance.GetUpgradeCostGold(player, 2, cfg.Id, addId);
                int unitExp = cfg.UnitExp;
                int gold = cfg.Gold;
                // Gold and exp are both checked before either is spent, so a failed step charges
                // nothing.
                if (!player.CheckGold(gold))
                {
                    if (upTo != 0)
                    {
                        break;
                    }
                    else
                    {
                        return ResponseUtil.CommonError("NotEnough_Gold");
                    }
                }
                if (!player.CheckUnitExp(unitExp))
                {
                    if (upTo != 0)
                    {
                        break;
                    }
                    else
                    {
                        return ResponseUtil.CommonError("NotEnough_UnitExp");
                    }
                }
                // While energy is incomplete, the payment only advances the step and the level
                // stays.
                if (!ResonanceLevelRule.IsEnergyComplete(stepNum, requireTimes))
                {
                    player.UseGold(gold, "单位升级");
                    player.UseUnitExp(unitExp, "单位升级");

                    stepNum = stepNum + 1;
                    player.Role.ResonanceInfo.UnitResLevelStep = stepNum;
                    upTo++;
                }
                else
                {
                    int dust = SingleComponent<UnitHelper>.Instance.GetUpgradeCostDust(player, 2, cfg.Id, addId);

                    if (dust > 0 && player.GetItemNum(1239) < dust)
                    {
                        if (upTo != 0)
                        {
                            break;
                        }
                        else
                        {
                            return ResponseUtil.CommonError("NotEnough_HeroDust");
                        }
                    }

                    player.UseGold(gold, "单位升级");
                    player.UseUnitExp(unitExp, "单位升级");

                    player.CostItem(1239, dust, "单位升级");

                    player.Role.SetResonateMaxLevel(nextCfg.Level, 0);
                    // Refreshed again so the next iteration checks against the new level's limit.
                    player.Role.ResonanceInfo.RefreshLevelLimit();
                    upTo++;
                    player.AddRecord(RecordType.ResonateUnitLevel, 1);
                    //更新共鸣等级里程碑
                    player.SetMaxRecord(RecordType.ResonateUnitLevelMax, player.ResonanceInfo.UnitLevel);
                    player.Role.AddDailyTaskProg(10, 1);
                }
            }
            // Units are refreshed once after the loop; slots holding iid 0 or less are skipped.
            if (upTo > 0)
            {
                int slotCount = player.ResonanceInfo.GetUnitSlotCount();
                for (int i = 0; i < slotCount; i++)
                {
                    long iid = player.ResonanceInfo.GetUnit(i);
                    if (iid > 0)
                    {
                        var unit = player.Role.GetUnit(iid);
                        unit?.RefreshResonance();
                    }
                }
                player.AddExtraMessage(MsgType.Resonate_Level_Change, player.ResonanceInfo.UnitLevel);
            }
            return ret;
        }
    }
}
