/*
 * Routes message 9680 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_VOIDCLASH_START_BATTLE: RoleCommand {

        public override ushort GetMsgID() { return 9680; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_VOIDCLASH_START_BATTLE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
