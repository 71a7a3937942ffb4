/*
 * Routes message 1519 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_YUMMY_SYNTHESIS_AUTO: RoleCommand {

        public override ushort GetMsgID() { return 1519; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_YUMMY_SYNTHESIS_AUTO(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
