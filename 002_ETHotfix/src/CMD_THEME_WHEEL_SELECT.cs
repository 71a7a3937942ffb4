using ETModel;


namespace ETHotfix {
    public  class CMD_THEME_WHEEL_SELECT: RoleCommand {

        public override ushort GetMsgID() { return 8938; }

        /// <summary>
        /// Forwards message 8938 to the shared theme component, which handles validation and the
        /// selection.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_THEME_WHEEL_SELECT(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
