/*
 * Routes message 1801 to the same-named ThemeComponentSystem handler, passing the ThemeComponent
 * instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_JUMPMAPGAME_BUY: RoleCommand {

        public override ushort GetMsgID() { return 1801; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_JUMPMAPGAME_BUY(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
