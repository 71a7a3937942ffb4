/*
 * Routes message 1952 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and request arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_MERGEBIGWATERMELON_STAR_REWARD: RoleCommand {

        public override ushort GetMsgID() { return 1952; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_MERGEBIGWATERMELON_STAR_REWARD(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
