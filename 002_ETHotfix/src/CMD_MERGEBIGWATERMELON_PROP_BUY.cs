/*
 * Routes message 1958 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and request arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_MERGEBIGWATERMELON_PROP_BUY: RoleCommand {

        public override ushort GetMsgID() { return 1958; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_MERGEBIGWATERMELON_PROP_BUY(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
