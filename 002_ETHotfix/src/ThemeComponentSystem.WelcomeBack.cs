/*
 * Reward handlers for the return event: a first-day reward on the main return theme, a sign-in
 * reward for a chosen day, and a daily-login claim that pays every unpaid login day at once. Each
 * handler marks the config or day as bonused when it grants it. The first-reward and daily
 * handlers check that mark before paying.
 */
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// 领取回归5大主活动第一天奖励
        /// </summary>
        public static async ETTask<DData> CMD_WELCOMEBACK_FIRST_REWARD(this ThemeComponent self, Role role, DData args)
        {
            var bFirstReward = false;
            var themeMain = role.GetThemeWelcomeBackMain();
            if (themeMain != null)
            {
                // Only a theme still in its startup state pays the first config of category 0, and
                // only once, since it is marked bonused.
                var themeWelcomeBack = themeMain as ThemeWelcomeBack;
                //回归5大主活动类型中只有回归签到需要特殊处理，第一天可以手动领取，其它活动类型均可自动领取第一天奖励
                //回归登录需要与每日登录奖励一起发放，回归等级处理中回归登录一同发放了
                if (themeWelcomeBack.IsInStartupState())
                {
                    var configFirst = themeWelcomeBack.GetCategory().GetFirst(0);
                    bFirstReward = !themeWelcomeBack.IsBonused(configFirst.Id);
                    if (bFirstReward)
                    {
                        role.GiveBonus(configFirst.GetBonusInfos(), "回归活动");
                        themeWelcomeBack.SetBonused(configFirst.Id, true);
                        DData data = role.ExportBonus();
                        DData response = new DData();
                        response.Set("bonus", data);
                        return response;
                    }
                }
            }

            // Success without a bonus is also the answer when there is no main theme or nothing is
            // left to claim.
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 回归活动领取每日签到奖励
        /// </summary>
        public static async ETTask<DData> CMD_WELCOMEBACK_SIGN_REWARD(this ThemeComponent self, Role role, DData args)
        {
            int day = args.QueryInt("day");
            var theme = role.GetTheme<ThemeWelcomeBackSign>(args.QueryInt("id"));
            if (theme == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Any error from CheckSignReward is reported to the client as Data_Error; a missing
            // day config is also logged.
            string err = theme.CheckSignReward(day);
            if (string.IsNullOrEmpty(err))
            {
                var config = theme.GetConfig(day);
                if (config == null)
                {
                    Log.Error($"不存在第{day}天的回归奖励配置！");
                    return ResponseUtil.CommonError("Data_Error");
                }

                var bonusInfos = config.GetBonusInfos();
                theme.SetBonused(config.Id, true);
                role.GiveBonus(bonusInfos, "回归活动");

                return ResponseUtil.Success;
            }
            else
                return ResponseUtil.CommonError("Data_Error");
        }

        /// <summary>
        /// 回归活动领取每日登录奖励
        /// </summary>
        public static async ETTask<DData> CMD_WELCOMEBACK_DAILY_REWARD(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var theme = role.GetTheme<ThemeWelcomeBackDaily>(id);
            if (theme == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Counts days from StartupTime to today's day start, inclusive. A startup at today's
            // start gives 1, and one 86400-second day earlier gives 2.
            int days = (int) ((DateMgr.Game.GetDayStartTime() - theme.StartupTime) / 86400L) + 1;

            //查询活动首日到今天的所有需要发放的奖励
            int num = 0;
            // Every day up to today that is unpaid and has its login flag set is marked paid and
            // counted. The same one-day bonus is then given that many times, so 3 missed days pay
            // it 3 times.
            for (int i = 1; i <= days; i++)
            {
                if (!theme.IsBonused(i) && ThemeWelcomeBackDaily.LogInFlag.Check(theme, i))
                {
                    num++;
                    theme.SetBonused(i, true);
                }
            }

            //每天的回归登录奖励配置是一样的
            if (num > 0)
            {
                var bonus = theme.GetWelcomeBackDailyBonusOneDay();
                for (int i = 0; i < num; i++)
                {
                    role.GiveBonus(bonus, "回归活动");
                }
            }

            return ResponseUtil.Success;
        }
    }
}
