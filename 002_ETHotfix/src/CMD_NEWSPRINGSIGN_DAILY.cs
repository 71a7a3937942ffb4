/*
 * Routes message 1804 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_NEWSPRINGSIGN_DAILY: RoleCommand {

        public override ushort GetMsgID() { return 1804; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_NEWSPRINGSIGN_DAILY(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
