/*
 * Routes message 9682 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_VOIDCLASH_BATTLE_OVER: RoleCommand {

        public override ushort GetMsgID() { return 9682; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_VOIDCLASH_BATTLE_OVER(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
