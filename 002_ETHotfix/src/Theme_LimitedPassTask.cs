/*
 * Turns claimed limited-pass task rewards into progress for the ThemeLimitedPass theme in the same
 * config group. Neither method grants the task's bonus as items; instead, the amount of the first
 * bonus entry is added to that theme's ProgValue. Both methods need the group's limited-pass theme
 * to be present on the role, and they return an error key when it is missing.
 */
using ETModel;

namespace ETHotfix
{
    [Theme(EThemeType.Theme_LimitedPassTask)]
    public class Theme_LimitedPassTask : Theme_Task
    {
        public override string DoBonusTasks(Role role)
        {
            Theme theme = role.GetTheme(Index);
            if (theme == null)
            {
                return "Activity_Expired";
            }
            ThemesConfig config = theme.GetConfig();
            if (config == null)
            {
                return "Data_Error";
            }
            // Finds the sibling theme of type Theme_LimitedPass in this theme's config group; the
            // progress goes there instead of to this theme.
            ThemesConfig group = ThemesConfigCategory.Instance.GetGroups()[config.GroupId].GetConfigByType((int)EThemeType.Theme_LimitedPass);
            if (group == null)
            {
                return "Data_Error";
            }
            ThemeLimitedPass limited = role.GetTheme<ThemeLimitedPass>(group.Id);
            if (limited == null)
            {
                return "Activity_Expired";
            }
            var tasks = theme.GetTasks();
            if (tasks != null)
            {
                int val = 0;
                foreach (var kv in tasks)
                {
                    // Free tasks are skipped in the bulk claim; only tasks that are finished and
                    // not yet claimed are counted.
                    if (!kv.Value.IsFree && !theme.IsTaskBonused(kv.Key) &&
                        theme.IsTaskFinish(kv.Key))
                    {
                        theme.SetTaskBonused(kv.Key, true);
                        LogTask(role, kv.Key);
                        // For example, claiming two tasks whose first bonus amounts are 5 and 8
                        // adds 13 to the limited pass in a single update.
                        val += kv.Value.GetFirstBonus().Amount;
                    }
                }
                if (val > 0)
                {
                    limited.ProgValue += val;
                }
            }
            return null;
        }
        public override string DoBonusTask(Role role, int task)
        {
            Theme theme = role.GetTheme(Index);
            if (theme == null)
            {
                return "Activity_Expired";
            }
            ThemesConfig config = theme.GetConfig();
            if (config == null)
            {
                return "Data_Error";
            }
            ThemesConfig group = ThemesConfigCategory.Instance.GetGroups()[config.GroupId].GetConfigByType((int)EThemeType.Theme_LimitedPass);
            if (group == null)
            {
                return "Data_Error";
            }
            ThemeLimitedPass limited = role.GetTheme<ThemeLimitedPass>(group.Id);
            if (limited == null)
            {
                return "Activity_Expired";
            }
            var cfg = theme.GetTaskConfig(task);
            // A missing config, an already claimed task and an unfinished task all return the same
            // error key.
            if (cfg == null || theme.IsTaskBonused(task) || !theme.IsTaskFinish(task))
            {
                return "Data_Error";
            }
            // Progress is added before the task is marked claimed; both happen with no error check
            // in between.
            limited.ProgValue += cfg.GetFirstBonus().Amount;
            theme.SetTaskBonused(task, true);
            LogTask(role, task);
            return null;
        }
    }
}
