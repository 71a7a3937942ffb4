/*
 * Sells limited-pass shop items: each purchase charges the configured cost items, grants the
 * configured rewards, and adds the cost amounts to the theme's progress value. Purchases of more
 * than one scale both costs and rewards by num, item by item.
 */
using ETModel;

namespace ETHotfix
{
    [Theme(EThemeType.Theme_LimitedPassShop)]
    public class Theme_LimitedPassShop : AThemeHandler
    {
        public override string DoShop(Role role, int no, int num = 1)
        {
            Theme theme = role.GetTheme(Index);
            if (theme == null)
            {
                return "Activity_Expired";
            }
            var cfg = theme.GetConfig(no);
            // The purchase count is tracked only for entries that have a limit.
            if (!cfg.IsNoLimit())
            {
                theme.AddProgress(no, num);
            }
            // With num above 1, every cost and reward is multiplied. For example, CostNums {10, 5}
            // with num 3 adds 45 to ProgValue and charges 30 and 15.
            if (num > 1)
            {
                int[] costItems = cfg.CostItems;
                int[] costNums = cfg.CostNums;
                for (int i = 0; i < costItems.Length; i++)
                {
                    // ProgValue adds up the cost amounts across all cost items, whatever their
                    // item type.
                    theme.ProgValue += costNums[i] * num;
                    role.Cost(costItems[i], costNums[i] * num, Name);
                }
                foreach (var rewards in cfg.GetBonusInfos())
                {
                    role.GiveBonus(rewards.ClassId, rewards.Amount * num, Name);
                }
            }
            else
            {
                for (int i = 0; i < cfg.CostNums.Length; i++)
                {
                    theme.ProgValue += cfg.CostNums[i];
                }
                role.Cost(cfg.CostItems, cfg.CostNums, Name);
                role.GiveBonus(cfg.GetBonusInfos(), Name);
            }
            LogToDB(role, no, false, false);
            return null;
        }
    }
}
