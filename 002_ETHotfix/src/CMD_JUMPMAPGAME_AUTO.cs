/*
 * Routes message 1808 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_JUMPMAPGAME_AUTO: RoleCommand {

        public override ushort GetMsgID() { return 1808; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_JUMPMAPGAME_AUTO(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
