/*
 * Routes message 1822 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_ZONE_LUCKY_CODE_BOARD: RoleCommand {

        public override ushort GetMsgID() { return 1822; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_ZONE_LUCKY_CODE_BOARD(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
