/*
 * Binds five legion message ids to their handlers. Each class returns its MSGID constant from
 * GetMsgID. Its ProcessCommand passes the calling role and the arguments to the LegionSystem
 * method of the same name, together with the LegionComponent singleton as read at call time.
 */
using ETModel;


namespace ETHotfix
{
    // The legion commands of a new member's day (LegionCommand.cs), routed to the single shared LegionComponent with the calling role (as
    // ChatCommand.cs routes the chat's); no file held their RoleCommand classes.
    public class CMD_LEGION_CREATE : LegionCommand
    {
        /// <summary>
        /// Load in CommandComponent files each RoleCommand subclass under this id, and it logs and
        /// skips any later class that returns an id already taken.
        /// </summary>
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_CREATE;
        }

        /// <summary>
        /// Returns LegionSystem's task as it is, without awaiting it, so the reply DData is
        /// whatever that method produces.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_CREATE(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_SEARCH : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_SEARCH;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_SEARCH(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_APPLY_JOIN : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_APPLY_JOIN;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_APPLY_JOIN(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_AGREE_JOIN : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_AGREE_JOIN;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_AGREE_JOIN(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_QUIT : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_QUIT;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // The classes here differ only in the id and the LegionSystem method, so a new legion
            // command copies this shape and changes both.
            return LegionSystem.CMD_LEGION_QUIT(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }
}
