/*
 * Adds a VIP extra to spring appointment task rewards. Single claims, group claims, claim-all and
 * expiry each pay the normal task bonus, plus the row's VipBonus and VipNum when the role's theme
 * of type 211 reports IsVip. Batch paths take only tasks that are not free, not yet claimed and
 * finished, and mark each one claimed before logging it. Expiry pays through SendBonus instead of
 * giving directly.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// ===春日预约专属活动===
    /// </summary>
    [ThemeHandler(CType = (int)ThemeSubType.AppointmentTask)]
    public class Theme_AppointmentTask : Theme_Task
    {
        #region 奖励相关

        /// <summary>
        /// 专属要送尊享大礼包
        /// </summary>
        public override string DoBonusTask(Role role, int task)
        {
            // The theme is looked up by this handler's index; without it the claim returns
            // Activity_Expired.
            Theme theme = role.GetTheme(Index);
            if (theme == null)
            {
                return "Activity_Expired";
            }

            // The task is marked claimed before any reward is given.
            theme.SetTaskBonused(task);

            ThemeTaskConfig config = theme.GetTaskConfig(task);
            role.GiveBonus(config.GetBonusInfos(), Name);

            // VIP status is read from another theme of type 211; a role without that theme counts
            // as non-VIP.
            Theme theme2 = role.GetThemeByType(211);
            var isVip = theme2?.IsVip ?? false;
            if (isVip)
            {
                var spring = config as SpringAppointmentTaskConfig;
                // The extra is paid only when both the item and the count are above zero.
                if (spring.VipBonus > 0 && spring.VipNum > 0)
                {
                    BonusInfo bonus = BonusInfo.Build(spring.VipBonus, spring.VipNum);
                    role.GiveBonus(bonus, Name);
                }
            }

            // The log is written after both bonuses; a null return means success.
            LogTask(role, task);
            return null;
        }

        /// <summary>
        /// 专属要送尊享大礼包
        /// </summary>
        public override string DoBonusGroupTasks(Role role, int group)
        {
            Theme theme = role.GetTheme(Index);
            if (theme == null)
            {
                return "Activity_Expired";
            }

            // Only tasks in the given group are scanned.
            List<ThemeTaskConfig> tasks = theme.GetTaskCategory().GetTasks(group);
            if (tasks != null)
            {
                Theme theme2 = role.GetThemeByType(211);
                var isVip = theme2?.IsVip ?? false;
                BonusInfos bonus = BonusInfos.Create();
                foreach (ThemeTaskConfig config in tasks)
                {
                    if (!config.IsFree && !theme.IsTaskBonused(config.Id) && theme.IsTaskFinish(config.Id))
                    {
                        theme.SetTaskBonused(config.Id);

                        LogTask(role, config.Id);
                        bonus.Add(config.GetBonusInfos());
                        if (isVip)
                        {
                            var spring = config as SpringAppointmentTaskConfig;
                            if (spring.VipBonus > 0 && spring.VipNum > 0)
                            {
                                BonusInfo vipBonus = BonusInfo.Build(spring.VipBonus, spring.VipNum);
                                // Each VIP extra is given as soon as its task qualifies, while the
                                // normal bonuses are merged and given after the loop.
                                role.GiveBonus(vipBonus, Name);
                            }
                        }
                    }
                }

                // Nothing is given when no task qualified.
                if (!bonus.IsEmpty)
                {
                    role.GiveBonus(bonus.Export(), Name);
                }
            }

            return null;
        }

        /// <summary>
        /// 专属要送尊享大礼包
        /// </summary>
        public override string DoBonusTasks(Role role)
        {
            Theme theme = role.GetTheme(Index);
            if (theme == null)
            {
                return "Activity_Expired";
            }

            // Scans every task of the theme. VIP extras join the merged bonus, so one GiveBonus
            // call pays everything.
            Dictionary<int, ThemeTaskConfig> tasks = theme.GetTasks();
            if (tasks != null)
            {
                Theme theme2 = role.GetThemeByType(211);
                var isVip = theme2?.IsVip ?? false;
                BonusInfos bonus = BonusInfos.Create();
                foreach (var pair in tasks)
                {
                    ThemeTaskConfig config = pair.Value;
                    if (!config.IsFree && !theme.IsTaskBonused(config.Id) && theme.IsTaskFinish(config.Id))
                    {
                        theme.SetTaskBonused(config.Id);

                        LogTask(role, config.Id);
                        bonus.Add(config.GetBonusInfos());
                        if (isVip)
                        {
                            var spring = config as SpringAppointmentTaskConfig;
                            if (spring.VipBonus > 0 && spring.VipNum > 0)
                            {
                                BonusInfo vipBonus = BonusInfo.Build(spring.VipBonus, spring.VipNum);
                                bonus.Add(vipBonus);
                            }
                        }
                    }
                }

                if (!bonus.IsEmpty)
                {
                    role.GiveBonus(bonus.Export(), Name);
                }
            }

            return null;
        }

        /// <summary>
        /// 任务过期时兑现未领取的任务奖励
        /// </summary>
        protected override void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
        {
            // Uses the same filter as claim-all. The expired flag goes to both the task log and
            // SendBonus.
            Dictionary<int, ThemeTaskConfig> tasks = theme.GetTasks();
            if (tasks != null)
            {
                Theme theme2 = role.GetThemeByType(211);
                var isVip = theme2?.IsVip ?? false;
                BonusInfos bonus = BonusInfos.Create();
                foreach (var pair in tasks)
                {
                    ThemeTaskConfig config = pair.Value;
                    if (!config.IsFree && !theme.IsTaskBonused(config.Id) && theme.IsTaskFinish(config.Id))
                    {
                        theme.SetTaskBonused(config.Id);

                        LogTask(role, config.Id, expired);
                        bonus.Add(config.GetBonusInfos());
                        if (isVip)
                        {
                            var spring = config as SpringAppointmentTaskConfig;
                            if (spring.VipBonus > 0 && spring.VipNum > 0)
                            {
                                BonusInfo vipBonus = BonusInfo.Build(spring.VipBonus, spring.VipNum);
                                bonus.Add(vipBonus);
                            }
                        }
                    }
                }

                if (!bonus.IsEmpty)
                {
                    // Paid through SendBonus with the expired flag rather than straight to the
                    // role.
                    SendBonus(role, theme, bonus.Export(), expired);
                }
            }
        }
        #endregion
    }
}
