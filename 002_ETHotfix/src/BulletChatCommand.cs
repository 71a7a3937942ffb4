/*
 * Routes three bullet-chat client requests, message IDs 1222 to 1224, to static handlers on
 * BulletChatComponentSystem. Each command keeps no state. It passes the single BulletChatComponent
 * instance, the calling Role and the raw request data, and returns the handler's task unchanged.
 */
using ETModel;


namespace ETHotfix
{
    public class CMD_BULLET_CHAT_ENTER_ROOM : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1222;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // The task is returned without awaiting, so both the reply and any error come straight
            // from the component system.
            return BulletChatComponentSystem.CMD_BULLET_CHAT_ENTER_ROOM(SingleComponent<BulletChatComponent>.Instance, role, args);
        }
    }

    public class CMD_BULLET_CHAT_LEAVE_ROOM : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1223;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return BulletChatComponentSystem.CMD_BULLET_CHAT_LEAVE_ROOM(SingleComponent<BulletChatComponent>.Instance, role, args);
        }
    }

    public class CMD_BULLET_CHAT_SEND : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1224;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return BulletChatComponentSystem.CMD_BULLET_CHAT_SEND(SingleComponent<BulletChatComponent>.Instance, role, args);
        }
    }
}
