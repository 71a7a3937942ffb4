/*
 * Routes message 1954 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_MERGEBIGWATERMELON_BALANCE: RoleCommand {

        public override ushort GetMsgID() { return 1954; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_MERGEBIGWATERMELON_BALANCE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
