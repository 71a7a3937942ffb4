/*
 * Registers the abyss commands. Each RoleCommand subclass reports a fixed message ID through
 * GetMsgID, from 8870 to 8880 with 8875 unused. Its ProcessCommand forwards the player's
 * AbyssInfo, the player and the raw arguments to the AbyssInfoExtension method of the same name.
 * None of them checks input or shapes the reply: the DData from that method is awaited and passed
 * back unchanged. These overloads receive a Player, not a Role as the activity commands do.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Message 8870 is the lowest ID in this block.
    /// </summary>
    public class CMD_ABYSS_INIT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8870;
        }

        /// <summary>
        /// Any error or success response comes from the extension method; this override adds
        /// nothing to it.
        /// </summary>
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_INIT(player.AbyssInfo, player, args);
        }
    }
    public class CMD_ABYSS_START : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8871;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_START(player.AbyssInfo, player, args);
        }
    }
    /// <summary>
    /// The player's AbyssInfo is passed as the first argument, the same pattern every command here
    /// follows.
    /// </summary>
    public class CMD_ABYSS_JUMP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8872;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_JUMP(player.AbyssInfo, player, args);
        }
    }
    public class CMD_ABYSS_BALANCE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8873;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_BALANCE(player.AbyssInfo, player, args);
        }
    }
    public class CMD_ABYSS_LEVELBOX : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8874;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_LEVELBOX(player.AbyssInfo, player, args);
        }
    }
    /// <summary>
    /// ID 8876 comes straight after 8874; no class in this file answers 8875.
    /// </summary>
    public class CMD_ABYSS_SPELL_USE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8876;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_SPELL_USE(player.AbyssInfo, player, args);
        }
    }
    /// <summary>
    /// Like the others, the reset handler gets the unmodified args and owns all validation.
    /// </summary>
    public class CMD_ABYSS_RESET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8877;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_RESET(player.AbyssInfo, player, args);
        }
    }
    public class CMD_ABYSS_REFRESH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8878;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_REFRESH(player.AbyssInfo, player, args);
        }
    }
    public class CMD_ABYSS_SELECT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8879;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_SELECT(player.AbyssInfo, player, args);
        }
    }
    /// <summary>
    /// 8880 is the highest ID in this block.
    /// </summary>
    public class CMD_ABYSS_OPENSTAR : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8880;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await AbyssInfoExtension.CMD_ABYSS_OPENSTAR(player.AbyssInfo, player, args);
        }
    }
}
