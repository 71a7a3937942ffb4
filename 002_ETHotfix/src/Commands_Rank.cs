/*
 * Each RoleCommand returns its MSGID code and forwards the calling role and untouched args to the
 * same-named instance method on SingleComponent<RankComponent>.Instance. The ladder and legion
 * commands pass their component into a static System class as the first argument. Here the call
 * lands on a method of the component itself.
 */
using ETModel;

namespace ETHotfix
{
    // The rank queries and the worship, routed to the single RankComponent as CMD_RANK_QUERY_TOP is.
    public class CMD_RANK_QUERY_BOARD : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_RANK_QUERY_BOARD;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // The RankComponent is looked up on every call, so each query runs against whichever
            // instance is current.
            return SingleComponent<RankComponent>.Instance.CMD_RANK_QUERY_BOARD(role, args);
        }
    }

    public class CMD_RANK_QUERY_TOP1 : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_RANK_QUERY_TOP1;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return SingleComponent<RankComponent>.Instance.CMD_RANK_QUERY_TOP1(role, args);
        }
    }

    public class CMD_RANK_QUERY_TOP1_BATCH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_RANK_QUERY_TOP1_BATCH;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // TOP1 and TOP1_BATCH are separate codes; the batch form is not built from repeated
            // TOP1 calls here, and each goes to its own method.
            return SingleComponent<RankComponent>.Instance.CMD_RANK_QUERY_TOP1_BATCH(role, args);
        }
    }

    public class CMD_RANK_QUERY_INDEX : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_RANK_QUERY_INDEX;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return SingleComponent<RankComponent>.Instance.CMD_RANK_QUERY_INDEX(role, args);
        }
    }

    public class CMD_RANK_QUERY_AROUND : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_RANK_QUERY_AROUND;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return SingleComponent<RankComponent>.Instance.CMD_RANK_QUERY_AROUND(role, args);
        }
    }

    public class CMD_RANK_WORSHIP_TOP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_RANK_WORSHIP_TOP;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return SingleComponent<RankComponent>.Instance.CMD_RANK_WORSHIP_TOP(role, args);
        }
    }
}
