/*
 * Routes message 1953 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_MERGEBIGWATERMELON_BUY: RoleCommand {

        public override ushort GetMsgID() { return 1953; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_MERGEBIGWATERMELON_BUY(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
