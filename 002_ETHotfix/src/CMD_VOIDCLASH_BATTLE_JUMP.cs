/*
 * Routes message 9681 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_VOIDCLASH_BATTLE_JUMP: RoleCommand {

        public override ushort GetMsgID() { return 9681; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_VOIDCLASH_BATTLE_JUMP(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
