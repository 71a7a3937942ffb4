/*
 * Routes message 1806 to the same-named ThemeComponentSystem handler, passing the ThemeComponent
 * instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_SPRING_EXCHANGE: RoleCommand {

        public override ushort GetMsgID() { return 1806; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_SPRING_EXCHANGE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
