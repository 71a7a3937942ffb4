/*
 * Maps zone cup client messages 8250 to 8257 onto CupMatchSystem. The covered actions are voting,
 * vote lists and vote matches, the player's own match, team updates, group and match loading and
 * the dan rank. Each class passes the shared CupMatchComponent singleton, the role and the
 * unchanged request data to the handler of the same name and returns its task without awaiting.
 * The classes keep no state, so every check and result comes from CupMatchSystem. Declaration
 * order does not follow the IDs: 8253 is declared after 8255.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONECUP_VOTE : RoleCommand
    {
        public override ushort GetMsgID() => 8250;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // A vote goes to CMD_ZONECUP_VOTE as sent. Limits such as one vote per role are left
            // to that handler.
            return CupMatchSystem.CMD_ZONECUP_VOTE(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }

    public class CMD_ZONECUP_VOTE_LIST : RoleCommand
    {
        public override ushort GetMsgID() => 8251;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CupMatchSystem.CMD_ZONECUP_VOTE_LIST(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
    public class CMD_ZONECUP_VOTE_MATCH : RoleCommand
    {
        public override ushort GetMsgID() => 8252;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CupMatchSystem.CMD_ZONECUP_VOTE_MATCH(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
    public class CMD_ZONECUP_MY_MATCH : RoleCommand
    {
        public override ushort GetMsgID() => 8254;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // CMD_ZONECUP_MY_MATCH gets the role, so the handler can look up the caller's own
            // match.
            return CupMatchSystem.CMD_ZONECUP_MY_MATCH(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
    public class CMD_ZONECUP_UPDATE_TEAM : RoleCommand
    {
        public override ushort GetMsgID() => 8255;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // CMD_ZONECUP_UPDATE_TEAM receives the client's request data unchanged. Any team
            // validation happens in that handler.
            return CupMatchSystem.CMD_ZONECUP_UPDATE_TEAM(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
    public class CMD_ZONECUP_LOAD_GROUPS : RoleCommand
    {
        public override ushort GetMsgID() => 8253;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Message 8253 loads groups and 8256 loads a match. Both return whatever
            // CupMatchSystem builds.
            return CupMatchSystem.CMD_ZONECUP_LOAD_GROUPS(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
    public class CMD_ZONECUP_LOAD_MATCH : RoleCommand
    {
        public override ushort GetMsgID() => 8256;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CupMatchSystem.CMD_ZONECUP_LOAD_MATCH(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
    public class CMD_ZONECUP_DAN_RANK : RoleCommand
    {
        public override ushort GetMsgID() => 8257;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CupMatchSystem.CMD_ZONECUP_DAN_RANK(SingleComponent<CupMatchComponent>.Instance, role, args);
        }
    }
}
