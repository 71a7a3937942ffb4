/*
 * Routes thirteen collection requests, message IDs 4001 to 4013, to the matching methods of the
 * shared CollageHelper instance. Each command uses the Player overload and passes the Player and
 * the raw request data through unchanged. Every check, cost and state change for these requests
 * therefore happens inside CollageHelper, and the command classes themselves hold no state.
 * Message IDs do not follow declaration order, so read each GetMsgID before adding a new one.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Activation takes 4002 while compounding, declared next, takes 4001, so the first two IDs run
    /// opposite to the class order.
    /// </summary>
    public class CMD_COLLECTION_ACTIVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4002;
        }

        /// <summary>
        /// The helper's task is awaited and its reply, error or success, is returned as is.
        /// </summary>
        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_ACTIVE(player, args);
        }
    }
    
    public class CMD_COLLECTION_COMPOUND : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4001;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // Unlike its neighbours, this handler calls CMD_COLLECTION_COMPOUND without await and
            // returns its DData directly. That call finishes before the reply is produced.
            return SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_COMPOUND(player, args);
        }
    }
    
    public class CMD_COLLECTION_STAR : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4003;
        }

        /// <summary>
        /// Star raising (4003) and upgrading (4004) are separate messages with separate helper
        /// methods, even though both receive the same Player and args.
        /// </summary>
        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_STAR(player, args);
        }
    }
    
    public class CMD_COLLECTION_UPGRADE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4004;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_UPGRADE(player, args);
        }
    }
    
    /// <summary>
    /// IDs 4005 to 4007 cover the skill handlers: swap, configure and take off. Each reaches its
    /// own CollageHelper method.
    /// </summary>
    public class CMD_COLLECTION_SWAPSKILL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4005;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_SWAPSKILL(player, args);
        }
    }
    
    public class CMD_COLLECTION_CONFIGSKILL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4006;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_CONFIGSKILL(player, args);
        }
    }
    
    public class CMD_COLLECTION_TAKEOFFSKILL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4007;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_TAKEOFFSKILL(player, args);
        }
    }
    
    /// <summary>
    /// 4008 forwards the attribute request and, like every handler here, sends nothing but the
    /// Player and args.
    /// </summary>
    public class CMD_COLLECTION_ATTR : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4008;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_ATTR(player, args);
        }
    }
    
    /// <summary>
    /// 4009 goes to CMD_COLLECTION_CHANGEPOOL, and its reply is returned untouched.
    /// </summary>
    public class CMD_COLLECTION_CHANGEPOOL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4009;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_CHANGEPOOL(player, args);
        }
    }

    /// <summary>
    /// Decompose uses 4012 even though it is declared before the stele handlers, which take 4010
    /// and 4011.
    /// </summary>
    public class CMD_COLLECTION_DECOMPOSE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4012;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_DECOMPOSE(player, args);
        }
    }

    

    
    /// <summary>
    /// The stele pair uses 4010 for activation and 4011 for reset. Each has its own helper method.
    /// </summary>
    public class CMD_COLLECTION_STELE_ACTIVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4010;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_STELE_ACTIVE(player, args);
        }
    }
    
    public class CMD_COLLECTION_STELE_RESET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4011;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_STELE_RESET(player, args);
        }
    }    
    
    /// <summary>
    /// 4013 is the highest collection ID assigned in this file.
    /// </summary>
    public class CMD_COLLECTION_AUTO : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4013;
        }

        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await SingleComponent<CollageHelper>.Instance.CMD_COLLECTION_AUTO(player, args);
        }
    }    

}
