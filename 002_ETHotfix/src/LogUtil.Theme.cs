/*
 * Writes the reward claims of theme and operating activities to the log, with one tag per kind of
 * claim. Each line starts with the activity id and the tier or task, followed by the optional
 * expired and vip markers.
 */
using ETModel;

namespace ETHotfix
{
    public static partial class LogUtil
    {
        /// <summary>
        /// 主题活动领奖（档位 no；expired：过期补发；vip：通行证奖励）
        /// </summary>
        public static void LogTheme(Player player, int themeId, int no, bool expired, bool vip)
        {
            // Each flag adds its word only when true: LogTheme(player, 12, 3, true, false) writes
            // bonus 12 no 3 expired.
            Write("theme", player?.Role, $"bonus {themeId} no {no}{(expired ? " expired" : "")}{(vip ? " vip" : "")}");
        }

        /// <summary>
        /// 主题活动任务领奖
        /// </summary>
        public static void LogThemeTask(Player player, int themeId, int task, bool expired, bool vip)
        {
            Write("themeTask", player?.Role, $"bonus {themeId} task {task}{(expired ? " expired" : "")}{(vip ? " vip" : "")}");
        }

        /// <summary>
        /// 运营活动领奖（档位 no，0 为一次补发多档）
        /// </summary>
        public static void LogActivity(Role role, int activityId, int no, bool expired, bool vip)
        {
            Write("activity", role, $"bonus {activityId} no {no}{(expired ? " expired" : "")}{(vip ? " vip" : "")}");
        }

        /// <summary>
        /// 运营活动任务领奖
        /// </summary>
        public static void LogActivityTask(Role role, int activityId, int task, bool expired, bool vip)
        {
            Write("activityTask", role, $"bonus {activityId} task {task}{(expired ? " expired" : "")}{(vip ? " vip" : "")}");
        }
    }
}
