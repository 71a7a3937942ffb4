/*
 * Routes message 1802 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_JUMPMAPGAME_BALANCE: RoleCommand {

        public override ushort GetMsgID() { return 1802; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_JUMPMAPGAME_BALANCE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
