/*
 * Each command derives from LegionCommand rather than directly from RoleCommand and returns its
 * MSGID code from GetMsgID. In ProcessCommand it passes the component, the role and the untouched
 * DData arguments to the LegionSystem static method of the same name. The returned task is handed
 * straight back, so LegionSystem's reply or failure reaches the caller as is, and nothing here
 * runs after it. The class name, the MSGID constant and the LegionSystem method all carry the same
 * name, and a new command needs all three.
 */
using ETModel;


namespace ETHotfix
{
    // The legion commands of a new member's day and of the legion's management (LegionCommand.cs), routed to the single shared
    // LegionComponent with the calling role (as ChatCommand.cs routes the chat's); no file held their RoleCommand classes.
    public class CMD_LEGION_CREATE : LegionCommand
    {
        /// <summary>
        /// Unlike the ladder's, these MSGID constants keep the CMD_ prefix, so each constant's name
        /// equals its class name exactly.
        /// </summary>
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_CREATE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // SingleComponent<LegionComponent>.Instance is looked up on every call, not held by
            // the command, so each call uses whichever LegionComponent is current at that moment.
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

    /// <summary>
    /// APPLY_JOIN, AGREE_JOIN and REJECT_JOIN are three unrelated classes here; nothing in them
    /// links an agree or reject to an earlier apply.
    /// </summary>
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

    /// <summary>
    /// QUIT and DISMISS are separate codes with separate LegionSystem methods; neither class reads
    /// or checks the calling role before forwarding.
    /// </summary>
    public class CMD_LEGION_QUIT : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_QUIT;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_QUIT(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_DISMISS : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_DISMISS;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_DISMISS(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_REJECT_JOIN : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_REJECT_JOIN;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_REJECT_JOIN(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// The role passed is the one issuing the kick; any target is carried inside args, which is
    /// forwarded without being read.
    /// </summary>
    public class CMD_LEGION_KICKOUT : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_KICKOUT;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_KICKOUT(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// The new name travels inside args; no length or content rule is applied before it is
    /// forwarded.
    /// </summary>
    public class CMD_LEGION_RENAME : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_RENAME;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_RENAME(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// SET_POST, TRANSFER and IMPEACH each reach their own LegionSystem method. These classes never
    /// look at the role, so any rank or permission rule is applied outside them.
    /// </summary>
    public class CMD_LEGION_SET_POST : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_SET_POST;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_SET_POST(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_TRANSFER : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_TRANSFER;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_TRANSFER(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_IMPEACH : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_IMPEACH;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_IMPEACH(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// SET_NOTICE, SET_SETTINGS and SET_ICON forward their args unparsed; the shape of each payload
    /// is defined only by the matching LegionSystem method.
    /// </summary>
    public class CMD_LEGION_SET_NOTICE : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_SET_NOTICE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_SET_NOTICE(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_SET_SETTINGS : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_SET_SETTINGS;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_SET_SETTINGS(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_SEND_SLOGAN : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_SEND_SLOGAN;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_SEND_SLOGAN(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// QUERY_RECORD returns whatever DData LegionSystem builds; no paging or filtering is added
    /// here.
    /// </summary>
    public class CMD_LEGION_QUERY_RECORD : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_QUERY_RECORD;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_QUERY_RECORD(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_LOAD_APPLICANTS : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_LOAD_APPLICANTS;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_LOAD_APPLICANTS(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_SET_ICON : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_SET_ICON;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_SET_ICON(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_DONATE : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_DONATE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_DONATE(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// The aid commands (ADD_AID, ADD_AID_PROGRESS, AID_ACHIEVE, REWARD_AID, SEND_AID_CHAT) are
    /// five independent classes. Nothing here orders them, so a reward request that arrives before
    /// any progress is forwarded just the same.
    /// </summary>
    public class CMD_LEGION_ADD_AID : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_ADD_AID;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_ADD_AID(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_ADD_AID_PROGRESS : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_ADD_AID_PROGRESS;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_ADD_AID_PROGRESS(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_AID_ACHIEVE : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_AID_ACHIEVE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_AID_ACHIEVE(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_REWARD_AID : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_REWARD_AID;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_REWARD_AID(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_SEND_AID_CHAT : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_SEND_AID_CHAT;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_SEND_AID_CHAT(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// The three red-packet commands are likewise independent. SEND, GET and FIGURES each map to
    /// their own LegionSystem method with the same role-plus-args shape.
    /// </summary>
    public class CMD_LEGION_REDPACKET_SEND : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_REDPACKET_SEND;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_REDPACKET_SEND(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_REDPACKET_GET : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_REDPACKET_GET;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_REDPACKET_GET(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_REDPACKET_FIGURES : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_REDPACKET_FIGURES;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_REDPACKET_FIGURES(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// BUY and BARGAIN are separate codes; nothing here ties a purchase to an earlier bargain.
    /// </summary>
    public class CMD_LEGION_DAILYSHOP_BUY : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_DAILYSHOP_BUY;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_DAILYSHOP_BUY(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_DAILYSHOP_BARGAIN : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_DAILYSHOP_BARGAIN;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_DAILYSHOP_BARGAIN(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_VIEW : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_VIEW;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_VIEW(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// The legion-war commands use the same LegionComponent as the rest; no separate war component
    /// is looked up.
    /// </summary>
    public class CMD_LEGION_WAR_ACHIEVE : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_WAR_ACHIEVE;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_WAR_ACHIEVE(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// Each ProcessCommand returns the task without await, so the method is not async and builds no
    /// state machine. An exception thrown synchronously inside the LegionSystem call propagates
    /// straight out of ProcessCommand.
    /// </summary>
    public class CMD_LEGION_WAR_GET_BALANCE_BOX : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_WAR_GET_BALANCE_BOX;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_WAR_GET_BALANCE_BOX(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    public class CMD_LEGION_WAR_QUIT_MEMBERS : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_LEGION_WAR_QUIT_MEMBERS;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGION_WAR_QUIT_MEMBERS(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }

    /// <summary>
    /// This zone legion cup command still goes through LegionCommand and LegionSystem with the
    /// LegionComponent, not through a zone component. Its MSGID carries CMD_ZONELEGIONCUP_ rather
    /// than CMD_LEGION_.
    /// </summary>
    public class CMD_ZONELEGIONCUP_SET_TEAM_LIST : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_ZONELEGIONCUP_SET_TEAM_LIST;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // The team list travels inside args untouched; its format is set by
            // LegionSystem.CMD_ZONELEGIONCUP_SET_TEAM_LIST.
            return LegionSystem.CMD_ZONELEGIONCUP_SET_TEAM_LIST(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }
}
