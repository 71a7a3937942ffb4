/*
 * Routes message 9683 to the same-named ThemeComponentSystem handler, passing the ThemeComponent
 * instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_VOIDCLASH_SHOP: RoleCommand {

        public override ushort GetMsgID() { return 9683; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_VOIDCLASH_SHOP(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
