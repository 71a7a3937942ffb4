/*
 * Routes message 1800 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_JUMPMAPGAME_STAR_REWARD: RoleCommand {

        public override ushort GetMsgID() { return 1800; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_JUMPMAPGAME_STAR_REWARD(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
