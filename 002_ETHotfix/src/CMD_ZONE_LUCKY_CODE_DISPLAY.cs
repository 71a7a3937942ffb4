/*
 * Routes message 1821 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_ZONE_LUCKY_CODE_DISPLAY: RoleCommand {

        public override ushort GetMsgID() { return 1821; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_ZONE_LUCKY_CODE_DISPLAY(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
