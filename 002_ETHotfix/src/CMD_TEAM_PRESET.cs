/*
 * Routes team preset and team equipment swap messages to their server services. Each command class
 * returns one MSGID constant from GetMsgID. Its ProcessCommand awaits an already completed task,
 * then passes the player and the raw args to a static service method and returns that method's
 * DData unchanged. All checks and changes therefore happen inside the services, in one synchronous
 * call. The VoidClashTeamHelper extension saves void clash teams only when the team number maps to
 * a void clash team type and the role's void clash battle exists and is opening.
 */
using System;
using ETModel;

namespace ETHotfix
{
    internal static class VoidClashTeamHelper
    {
        /// <summary>
        /// The method returns void, so a caller cannot tell whether a save happened or a guard
        /// stopped it.
        /// </summary>
        public static void TrySaveVoidClashTeams(this Player player, int teamNo)
        {
            // TeamConfig maps the number to a team type. Any type other than VoidClashAtk,
            // VoidClashDef or VoidClashHelp returns before the battle is looked up.
            var type = TeamConfig.GetTeamType(teamNo);
            if (type != TeamType.VoidClashAtk
                && type != TeamType.VoidClashDef
                && type != TeamType.VoidClashHelp)
                return;

            VoidClashBattle vc = player.Role.GetVoidClash();
            // A role with no void clash battle, or with one that reports it is not opening, gets
            // no save and no error.
            if (vc == null || !vc.IsOpening())
                return;

            // The save is done through the battle object, not through the player or the team
            // number passed in.
            vc.SaveVoidClashTeams();
        }
    }

    public class CMD_TEAM_PRESET_CREATE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_CREATE;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // Awaiting the completed task only keeps the async signature valid. Nothing yields, so
            // the service call runs on the caller's path before the result is returned.
            await ETTask.CompletedTask;
            return TeamPresetServerService.CreateDraft(player, args);
        }
    }
    public class CMD_TEAM_PRESET_CAPTURE_CURRENT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_CAPTURE_CURRENT;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetServerService.CaptureCurrent(player, args);
        }
    }
    public class CMD_TEAM_PRESET_COPY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_COPY;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetServerService.Copy(player, args);
        }
    }
    public class CMD_TEAM_PRESET_UPDATE_META : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_UPDATE_META;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetServerService.UpdateMeta(player, args);
        }
    }
    public class CMD_TEAM_PRESET_SAVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_SAVE;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetServerService.Save(player, args);
        }
    }
    public class CMD_TEAM_PRESET_DELETE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_DELETE;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetServerService.Delete(player, args);
        }
    }
    public class CMD_TEAM_PRESET_REORDER : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_REORDER;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetServerService.Reorder(player, args);
        }
    }
    /// <summary>
    /// Check and Apply are separate messages to separate methods of the same service. This layer
    /// imposes no order between them.
    /// </summary>
    public class CMD_TEAM_PRESET_APPLY_CHECK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_APPLY_CHECK;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetApplyServerService.Check(player, args);
        }
    }
    public class CMD_TEAM_PRESET_APPLY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_APPLY;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetApplyServerService.Apply(player, args);
        }
    }
    /// <summary>
    /// Auto fill goes to a third service class, apart from the preset and apply services.
    /// </summary>
    public class CMD_TEAM_PRESET_AUTO_FILL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_PRESET_AUTO_FILL;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamPresetAutoFillServerService.Fill(player, args);
        }
    }
    /// <summary>
    /// SwapOne and SwapAll are distinct messages to the same equipment swap service, and both pass
    /// the args unchanged.
    /// </summary>
    public class CMD_TEAM_EQUIP_SWAP_ONE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_EQUIP_SWAP_ONE;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamEquipmentSwapService.SwapOne(player, args);
        }
    }
    public class CMD_TEAM_EQUIP_SWAP_ALL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_EQUIP_SWAP_ALL;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            await ETTask.CompletedTask;
            return TeamEquipmentSwapService.SwapAll(player, args);
        }
    }
}
