/*
 * Each RoleCommand returns its MSGID code from GetMsgID. It then hands the untouched DData
 * arguments and LadderComponent.Instance to the LadderComponentSystem static method of the same
 * name. The returned task is passed straight back, so whatever reply or failure the system method
 * produces reaches the caller unchanged, and nothing here runs after it. A new command needs three
 * matching pieces: a class, an MSGID constant and a LadderComponentSystem method.
 */
using ETModel;

namespace ETHotfix
{
    // The ladder's commands, routed to the dist's single LadderComponent with the calling role (as Commands_Legion.cs routes the
    // legion's); no file held their RoleCommand classes. LOAD_OPPONENT loads the opponent the balance reads.
    public class CMD_LADDER_CHECKVERSION : RoleCommand
    {
        public override ushort GetMsgID()
        {
            // The ladder's MSGID constants lack the CMD_ prefix that the class and the system
            // method carry, so the three names must be matched by hand when renaming.
            return MSGID.LADDER_CHECKVERSION;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // LadderComponent.Instance is read at call time, not cached, so each command sees
            // whichever instance the static holds when it arrives.
            return LadderComponentSystem.CMD_LADDER_CHECKVERSION(LadderComponent.Instance, role, args);
        }
    }

    public class CMD_LADDER_REFRESH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_REFRESH;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_REFRESH(LadderComponent.Instance, role, args);
        }
    }

    public class CMD_LADDER_MATCHBATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_MATCHBATTLE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_MATCHBATTLE(LadderComponent.Instance, role, args);
        }
    }

    public class CMD_LADDER_VIEW_TEAM : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_VIEW_TEAM;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_VIEW_TEAM(LadderComponent.Instance, role, args);
        }
    }

    public class CMD_LADDER_LOAD_OPPONENT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_LOAD_OPPONENT;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_LOAD_OPPONENT(LadderComponent.Instance, role, args);
        }
    }

    public class CMD_LADDER_CHECKBATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_CHECKBATTLE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_CHECKBATTLE(LadderComponent.Instance, role, args);
        }
    }

    /// <summary>
    /// No ordering between MATCHBATTLE, CHECKBATTLE and BALANCEBATTLE is enforced here; each
    /// command is forwarded on its own.
    /// </summary>
    public class CMD_LADDER_BALANCEBATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_BALANCEBATTLE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_BALANCEBATTLE(LadderComponent.Instance, role, args);
        }
    }

    public class CMD_LADDER_TEAM_COPY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_TEAM_COPY;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_TEAM_COPY(LadderComponent.Instance, role, args);
        }
    }

    public class CMD_LADDER_CHALLENGE_BUY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.LADDER_CHALLENGE_BUY;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LadderComponentSystem.CMD_LADDER_CHALLENGE_BUY(LadderComponent.Instance, role, args);
        }
    }
}
