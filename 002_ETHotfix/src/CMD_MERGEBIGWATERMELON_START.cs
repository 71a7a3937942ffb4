/*
 * Routes message 1955 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_MERGEBIGWATERMELON_START: RoleCommand {

        public override ushort GetMsgID() { return 1955; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_MERGEBIGWATERMELON_START(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
