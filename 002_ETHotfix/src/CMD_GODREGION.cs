/*
 * Maps god-region client messages 8008 to 8010 and 8012 to 8016 onto the static handlers of
 * CastlePeakSystem. Each command class only reports its message ID and, in ProcessCommand, passes
 * the shared CastlePeakComponent singleton, the calling role and the request data unchanged to the
 * matching CastlePeakSystem method. The classes hold no state of their own. Every result,
 * validation and error comes from CastlePeakSystem.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_GODREGION_GET_ALL : RoleCommand
    {
        public override ushort GetMsgID() => 8008;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // ProcessCommand is not async here: the task from CastlePeakSystem is returned as is,
            // so nothing in this class runs after the handler finishes.
            return CastlePeakSystem.CMD_GODREGION_GET_ALL(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    public class CMD_GODREGION_LOAD_ENEMY : RoleCommand
    {
        public override ushort GetMsgID() => 8009;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CastlePeakSystem.CMD_GODREGION_LOAD_ENEMY(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    public class CMD_GODREGION_BATTLE_SETTLE : RoleCommand
    {
        public override ushort GetMsgID() => 8010;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CastlePeakSystem.CMD_GODREGION_BATTLE_SETTLE(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// The class name has no CMD_ prefix, but ProcessCommand still routes to
    /// CastlePeakSystem.CMD_GODREGION_HOST_DATA under message 8012.
    /// </summary>
    public class GODREGION_HOST_DATA : RoleCommand
    {
        public override ushort GetMsgID() => 8012;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CastlePeakSystem.CMD_GODREGION_HOST_DATA(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    public class GODREGION_HOST_ALL_DATA : RoleCommand
    {
        public override ushort GetMsgID() => 8013;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CastlePeakSystem.CMD_GODREGION_HOST_ALL_DATA(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    public class GODREGION_TO_GUARD : RoleCommand
    {
        public override ushort GetMsgID() => 8014;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CastlePeakSystem.CMD_GODREGION_TO_GUARD(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    /// <summary>
    /// Message 8015 goes to CMD_GODREGION_REQUEST_GRAYER, and the name is kept exactly as
    /// CastlePeakSystem spells it.
    /// </summary>
    public class GODREGION_REQUEST_GRAYER : RoleCommand
    {
        public override ushort GetMsgID() => 8015;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CastlePeakSystem.CMD_GODREGION_REQUEST_GRAYER(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
    public class GODREGION_HOST_REQUEST : RoleCommand
    {
        public override ushort GetMsgID() => 8016;
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return CastlePeakSystem.CMD_GODREGION_HOST_REQUEST(SingleComponent<CastlePeakComponent>.Instance, role, args);
        }
    }
}
