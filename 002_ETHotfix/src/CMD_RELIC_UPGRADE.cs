/*
 * Handles message 1773, raising one relic by a single level. RelicComponentSystem.CheckUpgrade
 * validates it first, and the next level's config sets the cost in item 1034.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RELIC_UPGRADE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1773;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            RelicEns relic = role.GetRelic(args.QueryInt("id"));
            string ret = RelicComponentSystem.CheckUpgrade(RelicComponent.Instance, role, relic);
            if (ret != null)
            {
                return ResponseUtil.CommonError(ret);
            }
            // The Level + 1 config supplies both the cost and the new level, so each request moves
            // one step.
            RelicLevelConfig config = RelicLevelConfigCategory.Instance.GetConfig(relic.ClassId, relic.Level + 1);
            role.CostItem(1034, config.Cost, "至宝升星");
            relic.SetLevel(config.Level);
            return ResponseUtil.Success;
        }
    }
}
