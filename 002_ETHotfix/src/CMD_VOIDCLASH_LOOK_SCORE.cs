/*
 * Routes message 9685 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_VOIDCLASH_LOOK_SCORE: RoleCommand {

        public override ushort GetMsgID() { return 9685; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_VOIDCLASH_LOOK_SCORE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
