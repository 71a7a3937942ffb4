/*
 * Routes message 1803 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_JUMPMAPGAME_START: RoleCommand {

        public override ushort GetMsgID() { return 1803; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_JUMPMAPGAME_START(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
