/*
 * Routes message 1957 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and request arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_MERGEBIGWATERMELON_PROP_USE: RoleCommand {

        public override ushort GetMsgID() { return 1957; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_MERGEBIGWATERMELON_PROP_USE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
