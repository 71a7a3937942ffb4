/*
 * Routes message 1941 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_HALLOWEEN_BUBBLE_AUTO: RoleCommand {

        public override ushort GetMsgID() { return 1941; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_HALLOWEEN_BUBBLE_AUTO(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
