/*
 * Routes message 1956 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_MERGEBIGWATERMELON_AUTO: RoleCommand {

        public override ushort GetMsgID() { return 1956; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_MERGEBIGWATERMELON_AUTO(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
