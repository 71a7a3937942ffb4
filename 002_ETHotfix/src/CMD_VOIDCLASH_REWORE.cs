/*
 * Routes message 9684 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_VOIDCLASH_REWORE: RoleCommand {

        public override ushort GetMsgID() { return 9684; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_VOIDCLASH_REWORE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
