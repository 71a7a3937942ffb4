/*
 * Routes message 1807 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_JUMPMAPGAME_REVIVE: RoleCommand {

        public override ushort GetMsgID() { return 1807; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_JUMPMAPGAME_REVIVE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
