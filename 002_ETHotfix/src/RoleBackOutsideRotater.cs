/*
 * Registers three role commands, with message ids 1911 to 1913, that each pass the role and
 * arguments unchanged to the matching static handler on ThemeComponentSystem, together with the
 * shared ThemeComponent singleton. Each returns that handler's task as it is, so all checks and
 * state changes happen in the handler.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_MID_AUTUMN_STACK_START : RoleCommand
    {
        public override ushort GetMsgID() => 1911;

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return ThemeComponentSystem.CMD_MID_AUTUMN_STACK_START(SingleComponent<ThemeComponent>.Instance, role, args);
        }
    }

    public class CMD_MID_AUTUMN_STACK_BALANCE : RoleCommand
    {
        public override ushort GetMsgID() => 1912;

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return ThemeComponentSystem.CMD_MID_AUTUMN_STACK_BALANCE(SingleComponent<ThemeComponent>.Instance, role, args);
        }
    }   

    public class CMD_MID_AUTUMN_STACK_BUY_TIMES : RoleCommand
    {
        public override ushort GetMsgID() => 1913;

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return ThemeComponentSystem.CMD_MID_AUTUMN_STACK_BUY_TIMES(SingleComponent<ThemeComponent>.Instance, role, args);
        }
    }    
}
