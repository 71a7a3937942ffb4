/*
 * Routes message 1809 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_SPRING_EXCHANGE_BUY: RoleCommand {

        public override ushort GetMsgID() { return 1809; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_SPRING_EXCHANGE_BUY(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
