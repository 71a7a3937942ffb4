/*
 * Routes message 9687 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_VOIDCLASH_LOOK_AUTO: RoleCommand {

        public override ushort GetMsgID() { return 9687; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_VOIDCLASH_LOOK_AUTO(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
