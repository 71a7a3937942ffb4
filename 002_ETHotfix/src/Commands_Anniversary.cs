/*
 * Binds messages 1950 and 1959 to ThemeComponentSystem handlers, passing the shared ThemeComponent
 * singleton with the role and arguments and returning each handler's DData unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CMD_ANNIVERSARY_DRAW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1950;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ThemeComponentSystem.CMD_ANNIVERSARY_DRAW(SingleComponent<ThemeComponent>.Instance, role, args);
        }
    }
    public class CMD_ANNIVERSARY_DIVIDEND : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1959;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ThemeComponentSystem.CMD_ANNIVERSARY_DIVIDEND(SingleComponent<ThemeComponent>.Instance, role, args);
        }
    }
}
