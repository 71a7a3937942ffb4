/*
 * Links a daily item to task progress. On initialization the handler registers OnTaskFinish with
 * the shared ThemeComponent. Progress on task 17 adds the configured draw item, and closing the
 * theme takes the whole stack back.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 每日活跃赠送活动
    /// </summary>
    [ThemeHandler(CType = (int)ThemeSubType.Duration)]
    public class ThemeActivePresent : AThemeHandler
    {
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // OnTaskFinish is private and is reached only through this registration; without it no
            // item is ever added.
            ThemeComponentSystem.Register(SingleComponent<ThemeComponent>.Instance, OnTaskFinish);
        }

        //隔天时清除赠送道具
        protected override void OnClose(Role role, Theme theme)
        {
            // The draw item comes from row 1 of the third config category. A missing theme,
            // category or row, or a row of another type, skips the reclaim.
            IThemePresentDrawConfig config = theme?.GetConfig().GetCategory3<ThemeConfigCategory>()?.Get(1) as IThemePresentDrawConfig;
            if (config != null)
            {
                int num = role.GetItemNum(config.DrawItem);
                // The full current count is taken, so everything earned that day is removed.
                role.CostItem(config.DrawItem, num, "系统收回");
            }
        }

        private void OnTaskFinish(Role role, int taskId, int value, int taskArg)
        {
            if (taskId == 17)
            {
                Theme theme = role.GetTheme(Index);
                IThemePresentDrawConfig config = theme?.GetConfig().GetCategory3<ThemeConfigCategory>()?.Get(1) as IThemePresentDrawConfig;
                if (config != null)
                {
                    // The reported value becomes the item amount; a report of 20 adds 20 items.
                    role.AddItem(config.DrawItem, value, "每日活跃");
                }
            }
        }
    }
}
