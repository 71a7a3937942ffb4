/*
 * Routes message 9550 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_WELCOMEBACK_FIRST_REWARD: RoleCommand {

        public override ushort GetMsgID() { return 9550; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_WELCOMEBACK_FIRST_REWARD(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
