/*
 * Pays out level rewards for a level-plus-VIP theme in which each level has a base reward and
 * extra rewards for each VIP key. DoBonus pays rewards at once, and DoExpiredBonus gathers
 * unclaimed ones into a single payout when the theme expires. DoBuyScore charges diamonds for the
 * score needed to reach a chosen level, then runs DoBonus so the newly finished levels are paid
 * right away. Base rewards are tracked per level with IsBonused, and VIP rewards per VIP number
 * with IsVipBonused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ETModel;

namespace ETHotfix
{
    [Theme(EThemeType.Theme_LevelVip)]
    public class Theme_LevelVip : Theme_Expired
    {
        /// <summary>
        /// The no argument is not read: each call checks every level against every VIP key and pays
        /// whatever is finished and unclaimed.
        /// </summary>
        public override string DoBonus(Role role, int no)
        {
            ThemeLevelVip theme = role.GetTheme(Index) as ThemeLevelVip;
            if (theme == null)
            {
                return "Activity_Expired";
            }
            // The keys of theme.GetConfigs() act as VIP keys, with 0 or less meaning the base
            // track; the level list comes from category entry 0.
            var vipKeys = theme.GetConfigs().Keys;
            ThemeConfigCategory levelVipCategory = theme.GetConfig().GetCategory2<ThemeConfigCategory>();
            Dictionary<int, ThemeConfig> levelConfigs = levelVipCategory.GetConfigs(0);
            foreach (var kv in levelConfigs)
            {
                int levelNo = kv.Value.No;
                foreach (var vipKey in vipKeys)
                {
                    ThemeConfig ext = theme.GetConfig(vipKey);
                    ThemeConfig level = levelVipCategory.GetConfig(levelNo, vipKey);
                    // A level's VIP flag is stored under this combined number, so each (VIP key,
                    // level) pair is claimed on its own.
                    int vipNo = theme.GetLevelVipNo(vipKey, levelNo);
                    // Base track: the reward is paid only once per level, and only after the level
                    // is finished.
                    if (vipKey <= 0)
                    {
                        if (!theme.IsBonused(levelNo) && theme.IsFinish(levelNo))
                        {
                            theme.SetBonused(levelNo, true);
                            role.GiveBonus(level.GetBonusInfos(), Name);
                            LogToDB(role, levelNo, false, false);
                        }
                    }
                    else
                    {
                        // VIP track: the role must belong to the VIP group for this key, and the
                        // VIP flag for this pair must still be clear; the level bonus is paid
                        // again, along with the extra bonus built from the VIP key's config.
                        if (theme.IsGroupVip(vipKey) &&
                            !theme.IsVipBonused(vipNo) && theme.IsFinish(levelNo))
                        {
                            theme.SetBonused(levelNo, true);
                            theme.SetVipBonused(vipNo, true);
                            role.GiveBonus(level.GetBonusInfos(), Name);
                            DoExtraBonus(role, theme, BuildExtraBonus(role, theme, ext));
                            LogToDB(role, levelNo, false, true);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// On expiry, all unclaimed finished rewards go into one BonusInfos and are sent in a
        /// single SendBonus call, so the role gets one payout instead of one per level.
        /// </summary>
        protected override void DoExpiredBonus(Role role, Theme theme, bool expired = true)
        {
            ThemeLevelVip themeLevelVip = theme as ThemeLevelVip;
            Dictionary<int, ThemeConfig> vipBonus = theme.GetConfigs();
            if (vipBonus != null)
            {
                BonusInfos extra = null;
                BonusInfos bonus = BonusInfos.Create();
                ThemeConfigCategory levelVip = theme.GetConfig().GetCategory2<ThemeConfigCategory>();
                foreach (var vipValue in vipBonus)
                {
                    var config = levelVip.GetConfigs(vipValue.Key);
                    // Key 0 holds the base levels; the loop continues afterwards so these entries
                    // are not also checked as VIP entries.
                    if (vipValue.Key == 0)
                    {
                        foreach (var value in config.Values)
                        {
                            if (!theme.IsBonused(value.No) && theme.IsFinish(value.No))
                            {
                                theme.SetBonused(value.No, true);
                                bonus.Add(value.GetBonusInfos());
                                LogToDB(role, value.No, expired, false);
                            }
                        }
                        continue;
                    }
                    if (theme.IsGroupVip(vipValue.Key))
                    {
                        foreach (var value in config.Values)
                        {
                            int vipNo = themeLevelVip.GetLevelVipNo(vipValue.Key, value.No);
                            if (!theme.IsVipBonused(vipNo) && theme.IsFinish(value.No))
                            {
                                theme.SetVipBonused(vipNo, true);
                                bonus.Add(value.GetBonusInfos());
                                LogToDB(role, vipNo, expired, true);
                            }
                        }
                    }
                }
                // Nothing is sent when every reward was already claimed or no level is finished.
                if (!bonus.IsEmpty)
                {
                    SendBonus(role, theme, bonus.Export(), expired);
                    DoExtraBonus(role, theme, extra);
                }
            }
        }
        /// <summary>
        /// Works out the target level as the first unfinished level plus num minus one. For
        /// example, if the first unfinished level is 4 and num is 2, the target is level 5; with
        /// Cond 300 and ProgValue 220, needScore is 80 and 40 diamonds are spent.
        /// </summary>
        public override string DoBuyScore(Role role, int num)
        {
            Theme theme = role.GetTheme(Index);
            if (theme == null)
            {
                // Returns an empty string rather than the expired key used by the other handlers.
                return string.Empty;
            }
            int totalNo = 0;
            int score = theme.ProgValue;
            var vipKeys = theme.GetConfigs().Keys;
            ThemeConfigCategory levelVipCategory = theme.GetConfig().GetCategory2<ThemeConfigCategory>();
            Dictionary<int, ThemeConfig> levelConfigs = levelVipCategory.GetConfigs(0);
            foreach (var kv in levelConfigs)
            {
                if (!theme.IsFinish(kv.Value.No))
                {
                    totalNo = kv.Value.No;
                    break;
                }
            }
            var buyLevel = levelVipCategory.GetConfig(totalNo + num - 1);
            var needScore = buyLevel.Cond - score;
            // Integer division, so an odd shortfall rounds down: 81 score costs 40 diamonds.
            var needCost = needScore / 2;
            role.UseDiamond(needCost, Name);
            // The score goes in as the theme's score item when one is configured, and otherwise
            // straight into the progress value.
            if (Config.ScoreItem > 0)
            {
                theme.AddThemeItem(role, Config.ScoreItem, needScore, Name);
            }
            else
            {
                theme.AddProgressValue(needScore);
            }
            DoBonus(role, 0);
            return null;
        }
    }
}
