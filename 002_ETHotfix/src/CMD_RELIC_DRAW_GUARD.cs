/*
 * Handles message 1772, which grants one of the role's current guard relic once
 * RelicComponentSystem.CheckDrawGuard returns no error. It then announces the relic server-wide
 * and returns its id.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RELIC_DRAW_GUARD : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1772;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            string ret = RelicComponentSystem.CheckDrawGuard(RelicComponent.Instance, role);
            if (ret != null)
            {
                return ResponseUtil.CommonError(ret);
            }
            // Resolved after the check by the same GetDrawItem lookup the paid draw uses.
            int item = RelicConfigCategory.Instance.GetDrawItem(role);
            role.GiveBonus(item, 1, "至宝保底", 1);
            role.Player.ServerHorn(HornType.DrawRelic, role.Name, item);
            return new DData("item", item);
        }
    }
}
