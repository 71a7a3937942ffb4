/*
 * Handles message 1774, which activates a relic through the ARelicHandler registered for its id.
 * The client's times, arg and arg1 go through CheckUse and then Use, and the player's relic state
 * is refreshed afterwards.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RELIC_USE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1774;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int id = args.QueryInt("id");
            ARelicHandler handler = RelicComponentSystem.GetHandler(RelicComponent.Instance, id);
            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int times = args.QueryInt("times");
            int arg = args.QueryInt("arg");
            int arg1 = args.QueryInt("arg1");
            RelicEns relic = role.GetRelic(id);
            // CheckUse sees times and arg only; arg1 reaches Use alone.
            string ret = handler.CheckUse(relic, times, arg);
            if (ret != null)
            {
                return ResponseUtil.CommonError(ret);
            }
            DData res = handler.Use(relic, times, arg, arg1);
            role.Player.UpdateRelic();
            // A handler may return its own response; null falls back to Success.
            return res ?? ResponseUtil.Success;
        }
    }
}
