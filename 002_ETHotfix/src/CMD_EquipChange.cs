/*
 * Binds the equipment message ids 4202 through 4215 to role commands, one class per id. Each class
 * forwards the player and the raw arguments to the static method of the same name on
 * EquipEnsExtension. None of these classes reads or validates the arguments, so any checks, costs
 * and the response itself come from the extension method. A new equipment operation follows the
 * same pattern: a subclass with its own id and a matching extension method.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// GetMsgID is the routing key for the command. Each id in this file appears on exactly one
    /// class, and the ids run contiguously from 4202.
    /// </summary>
    public class CMD_EQUIP_TAKEON : RoleCommand
    {
        public override ushort GetMsgID() { return 4202; }

        /// <summary>
        /// Not marked async: the extension's ETTask is returned unchanged, so the caller awaits the
        /// extension's own result and sees its exceptions directly.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_TAKEON(player, args);
        }
    }

    public class CMD_EQUIP_TAKEOFF : RoleCommand
    {
        public override ushort GetMsgID() { return 4203; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_TAKEOFF(player, args);
        }
    }

    public class CMD_EQUIP_STRENGTH : RoleCommand
    {
        public override ushort GetMsgID() { return 4204; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_STRENGTH(player, args);
        }
    }

    public class CMD_EQUIP_ONEEQUIP : RoleCommand
    {
        public override ushort GetMsgID() { return 4205; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_ONEEQUIP(player, args);
        }
    }

    public class CMD_EQUIP_ONEDISEQUIP : RoleCommand
    {
        public override ushort GetMsgID() { return 4206; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_ONEDISEQUIP(player, args);
        }
    }

    public class CMD_EQUIP_EQUIPCHANGE : RoleCommand
    {
        public override ushort GetMsgID() { return 4207; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_EQUIPCHANGE(player, args);
        }
    }

    /// <summary>
    /// Single and all-at-once decompose use separate ids and separate extension methods. Nothing
    /// here links one to the other.
    /// </summary>
    public class CMD_EQUIP_DECOMPOSE : RoleCommand
    {
        public override ushort GetMsgID() { return 4208; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_DECOMPOSE(player, args);
        }
    }

    public class CMD_EQUIP_ALLDECOMPOSE : RoleCommand
    {
        public override ushort GetMsgID() { return 4209; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_ALLDECOMPOSE(player, args);
        }
    }

    /// <summary>
    /// Compose, all-compose and gold-compose (4210, 4211, 4215) are likewise routed independently.
    /// </summary>
    public class CMD_EQUIP_COMPOSE : RoleCommand
    {
        public override ushort GetMsgID() { return 4210; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_COMPOSE(player, args);
        }
    }

    public class CMD_EQUIP_ALLCOMPOSE : RoleCommand
    {
        public override ushort GetMsgID() { return 4211; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_ALLCOMPOSE(player, args);
        }
    }

    /// <summary>
    /// Star-up, refine and awake follow the same pass-through form, each on its own id.
    /// </summary>
    public class CMD_EQUIP_STARUP : RoleCommand
    {
        public override ushort GetMsgID() { return 4212; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_STARUP(player, args);
        }
    }

    public class CMD_EQUIP_REFINE : RoleCommand
    {
        public override ushort GetMsgID() { return 4213; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_REFINE(player, args);
        }
    }

    public class CMD_EQUIP_AWAKE : RoleCommand
    {
        public override ushort GetMsgID() { return 4214; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_AWAKE(player, args);
        }
    }

    public class CMD_EQUIP_GOLDCOMPOSE : RoleCommand
    {
        public override ushort GetMsgID() { return 4215; }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return EquipEnsExtension.CMD_EQUIP_GOLDCOMPOSE(player, args);
        }
    }
}
