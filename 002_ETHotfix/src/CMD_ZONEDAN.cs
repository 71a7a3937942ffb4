/*
 * Maps zone dan client messages 8200 to 8204 onto CupMatchSystem, the same system used by the zone
 * cup. Each class passes the shared CupMatchComponent singleton and the role to the handler of the
 * same name and returns its task without awaiting. Joining, matching, worship and both reward
 * claims are all decided there.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONEDAN_JOIN : RoleCommand
    {
        public override ushort GetMsgID() => 8200;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CupMatchSystem.CMD_ZONEDAN_JOIN(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    };

    public class CMD_ZONEDAN_MATE : RoleCommand
    {
        public override ushort GetMsgID() => 8201;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Matching is the one call here that passes only the component and role. The request
            // data is not forwarded.
            return CupMatchSystem.CMD_ZONEDAN_MATE(SingleComponent<CupMatchComponent>.Instance, role);
        }
    };

    public class CMD_ZONEDAN_WORSHIP : RoleCommand
    {
        public override ushort GetMsgID() => 8202;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CupMatchSystem.CMD_ZONEDAN_WORSHIP(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }

    public class CMD_ZONEDAN_DAILY_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 8203;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Daily and reach rewards go to separate handlers. Any once-only claim rule lives in
            // CupMatchSystem.
            return CupMatchSystem.CMD_ZONEDAN_DAILY_REWARD(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
    public class CMD_ZONEDAN_REACH_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 8204;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CupMatchSystem.CMD_ZONEDAN_REACH_REWARD(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
}
