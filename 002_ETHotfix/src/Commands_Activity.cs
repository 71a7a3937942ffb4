/*
 * Binds activity messages to handlers in ActivityComponentSystem. Every command passes the one
 * shared ActivityComponent instance, the calling role and the unchanged arguments, then returns
 * the handler's DData as is. Per-role checks and rewards are left to those handlers. IDs run from
 * 1501 to 1518 but are not declared in numeric order, and 1510, 1514 and 1516 have no class.
 * ProcessCommand here takes a Role rather than a Player.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 1501 opens the range; 1501 to 1506 are declared in order.
    /// </summary>
    public class CMD_ACTIVITY_BUY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1501;
        }

        /// <summary>
        /// SingleComponent&lt;ActivityComponent&gt;.Instance is read on every call, so all roles
        /// act on the same component.
        /// </summary>
        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_BUY(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    public class CMD_ACTIVITY_BONUS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1502;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_BONUS(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// 1503 routes to the score purchase handler, distinct from the plain buy at 1501.
    /// </summary>
    public class CMD_ACTIVITY_BUY_SCORE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1503;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_BUY_SCORE(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    public class CMD_ACTIVITY_VIEW_ADS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1504;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_VIEW_ADS(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// The role and args pass through untouched; any daily limit lives in the handler.
    /// </summary>
    public class CMD_ACTIVITY_DAILY_SIGN : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1505;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_DAILY_SIGN(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    public class CMD_ACTIVITY_TASK: RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1506;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_TASK(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// 1511 follows 1506 in the file, so declaration order does not match ID order.
    /// </summary>
    public class CMD_ACTIVITY_TASK_ALL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1511;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_TASK_ALL(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// 1509 is declared between 1511 and 1512.
    /// </summary>
    public class CMD_ACTIVITY_RESET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1509;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_RESET(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// 1512 and 1513 are declared before 1507 and 1508.
    /// </summary>
    public class CMD_ACTIVITY_SET_DAILY_SALE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1512;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_SET_DAILY_SALE(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    public class CMD_ACTIVITY_REMNANT_EXCHANGE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1513;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_REMNANT_EXCHANGE(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// 1507 and 1508 appear late in the file, after 1513.
    /// </summary>
    public class CMD_ACTIVITY_SUPPLY_BONUS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1507;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_SUPPLY_BONUS(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    public class CMD_ACTIVITY_SHARE_TASK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1508;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_SHARE_TASK(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// This class lacks the ACTIVITY prefix but still targets ActivityComponentSystem, with ID
    /// 1515.
    /// </summary>
    public class CMD_DIAMOND_MONTHLY_CARD_GIVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1515;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_DIAMOND_MONTHLY_CARD_GIVE(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// 1517 and 1518 close the range; 1516 is skipped.
    /// </summary>
    public class CMD_ACTIVITY_TAP_SIGN : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1517;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_TAP_SIGN(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// Like the rest, the handler's result is returned without change.
    /// </summary>
    public class CMD_ACTIVITY_FACEBOOK_SIGN : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1518;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return await ActivityComponentSystem.CMD_ACTIVITY_FACEBOOK_SIGN(SingleComponent<ActivityComponent>.Instance, role, args);
        }
    }
}
