/*
 * Maps three chat requests to static handlers on ChatComponentSystem: sending (1205), reporting
 * (1206) and sharing a draw (1220). The commands keep no state. Each passes the singleton
 * ChatComponent, the calling Role and the request data straight through.
 */
using ETModel;


namespace ETHotfix
{
    public class CMD_CHAT_SEND : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1205;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return ChatComponentSystem.CMD_CHAT_SEND(SingleComponent<ChatComponent>.Instance, role, args);
        }
    }

    public class CMD_CHAT_REPORT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1206;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return ChatComponentSystem.CMD_CHAT_REPORT(SingleComponent<ChatComponent>.Instance, role, args);
        }
    }

    public class CMD_CHAT_SHARE_DRAW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1220;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Any checks on what a shared draw may contain live in CMD_CHAT_SHARE_DRAW on the
            // component system, because nothing is checked here.
            return ChatComponentSystem.CMD_CHAT_SHARE_DRAW(SingleComponent<ChatComponent>.Instance, role, args);
        }
    }
}
