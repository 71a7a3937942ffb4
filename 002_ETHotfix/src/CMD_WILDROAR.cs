/*
 * Maps wild-roar client messages 9150 to 9154 onto WildRoarComponentSystem. These classes derive
 * from LegionCommand rather than RoleCommand. Each one passes the shared WildRoarComponent
 * singleton, the role and the unchanged request data to the handler of the same name. The
 * handler's task is returned without awaiting. No state is kept here, so joining, stage data, item
 * use and purchases are all checked inside WildRoarComponentSystem.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_WILDROAR_JOIN : LegionCommand
    {
        public override ushort GetMsgID() => 9150;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Join is the first of these messages. Any rules on whether a legion or role may join
            // live in CMD_WILDROAR_JOIN.
            return WildRoarComponentSystem.CMD_WILDROAR_JOIN(SingleComponent<WildRoarComponent>.Instance, role, args);
        }
    };

    public class CMD_WILDROAR_GAME_DATA : LegionCommand
    {
        public override ushort GetMsgID() => 9151;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return WildRoarComponentSystem.CMD_WILDROAR_GAME_DATA(SingleComponent<WildRoarComponent>.Instance, role, args);
        }
    };

    public class CMD_WILDROAR_GIT_STAGE : LegionCommand
    {
        public override ushort GetMsgID() => 9152;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Message 9152 goes to CMD_WILDROAR_GIT_STAGE, and the name is kept as
            // WildRoarComponentSystem spells it.
            return WildRoarComponentSystem.CMD_WILDROAR_GIT_STAGE(SingleComponent<WildRoarComponent>.Instance, role, args);
        }
    };

    public class CMD_WILDROAR_USE_ITEM : LegionCommand
    {
        public override ushort GetMsgID() => 9153;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return WildRoarComponentSystem.CMD_WILDROAR_USE_ITEM(SingleComponent<WildRoarComponent>.Instance, role, args);
        }
    };

    public class CMD_WILDROAR_BUY_ITEM : LegionCommand
    {
        public override ushort GetMsgID() => 9154;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return WildRoarComponentSystem.CMD_WILDROAR_BUY_ITEM(SingleComponent<WildRoarComponent>.Instance, role, args);
        }
    };
}
