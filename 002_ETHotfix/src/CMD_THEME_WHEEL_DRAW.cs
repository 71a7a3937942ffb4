using ETModel;


namespace ETHotfix {
    public  class CMD_THEME_WHEEL_DRAW: RoleCommand {

        public override ushort GetMsgID() { return 8939; }

        /// <summary>
        /// Forwards message 8939 to the shared theme component, which handles validation and the
        /// draw.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Role role, DData args) {
            return ThemeComponentSystem.CMD_THEME_WHEEL_DRAW(SingleComponent<ThemeComponent>.Instance, role, args);
        }

    }

}
