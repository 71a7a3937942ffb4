/*
 * Routes message 1940 to the same-named ThemeComponentSystem handler, passing the single
 * ThemeComponent instance, role and arguments.
 */
using ETModel;


namespace ETHotfix {
    public  class CMD_THEME_BOSS_RELAY_BALANCE: RoleCommand {

        public override ushort GetMsgID() { return 1940; }

        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_THEME_BOSS_RELAY_BALANCE(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
