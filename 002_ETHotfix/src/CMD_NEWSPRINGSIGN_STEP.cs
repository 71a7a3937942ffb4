/*
 * Routes message 1805 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_NEWSPRINGSIGN_STEP: RoleCommand {

        public override ushort GetMsgID() { return 1805; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_NEWSPRINGSIGN_STEP(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
