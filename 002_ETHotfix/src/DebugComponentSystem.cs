/*
 * Binds the message ids 100 through 107 to GM command handlers on DebugComponentSystem, and each
 * class only forwards its arguments together with the single DebugComponent instance. The
 * AInnerCommand classes return a DData reply and the AInnerMessage classes return a bare ETTask
 * with no reply. CMD_GM_COMMAND is the only RoleCommand, so it alone also receives the calling
 * Player.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    /// <summary>
    /// Gives its id through GetMsgID instead of the MsgID property that the inner handlers use, and
    /// passes the player on to the handler.
    /// </summary>
    public class CMD_GM_COMMAND : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 100;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return DebugComponentSystem.CMD_GM_COMMAND(SingleComponent<DebugComponent>.Instance, player, args);
        }
    }

    public class CMD_G2CS_GM_COMMAND : AInnerCommand
    {
        public override ushort MsgID => 101;

        public override ETTask<DData> Handle(DData args)
        {
            return DebugComponentSystem.CMD_G2CS_GM_COMMAND(SingleComponent<DebugComponent>.Instance, args);
        }
    }

    /// <summary>
    /// Message handlers override the protected Process and return no DData, unlike the command
    /// handlers around them.
    /// </summary>
    public class MSG_CS2G_GM_COMMAND : AInnerMessage
    {
        public override ushort MsgID => 102;

        protected override ETTask Process(DData args)
        {
            return DebugComponentSystem.MSG_CS2G_GM_COMMAND(SingleComponent<DebugComponent>.Instance, args);
        }
    }

    public class CMD_G2G_GM_COMMAND : AInnerCommand
    {
        public override ushort MsgID => 103;

        public override ETTask<DData> Handle(DData args)
        {
            return DebugComponentSystem.CMD_G2G_GM_COMMAND(SingleComponent<DebugComponent>.Instance, args);
        }
    }

    public class CMD_G2AS_GM_COMMAND : AInnerCommand
    {
        public override ushort MsgID => 104;

        public override ETTask<DData> Handle(DData args)
        {
            return DebugComponentSystem.CMD_G2AS_GM_COMMAND(SingleComponent<DebugComponent>.Instance, args);
        }
    }

    public class MSG_AS2G_GM_COMMAND : AInnerMessage
    {
        public override ushort MsgID => 105;

        protected override ETTask Process(DData args)
        {
            return DebugComponentSystem.MSG_AS2G_GM_COMMAND(SingleComponent<DebugComponent>.Instance, args);
        }
    }

    public class CMD_G2M_GM_COMMAND : AInnerCommand
    {
        public override ushort MsgID => 106;

        public override ETTask<DData> Handle(DData args)
        {
            return DebugComponentSystem.CMD_G2M_GM_COMMAND(SingleComponent<DebugComponent>.Instance, args);
        }
    }

    public class MSG_M2A_GM_COMMAND : AInnerMessage
    {
        public override ushort MsgID => 107;

        protected override ETTask Process(DData args)
        {
            return DebugComponentSystem.MSG_M2A_GM_COMMAND(SingleComponent<DebugComponent>.Instance, args);
        }
    }
}
