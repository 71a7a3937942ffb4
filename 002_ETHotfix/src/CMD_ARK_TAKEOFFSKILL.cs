/*
 * Empties one shape-skill slot for a team type by writing skill 0.
 */
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_TAKEOFFSKILL:RoleCommand {
        public override ushort GetMsgID() {
            return 7559;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int slot = args.QueryInt ("slot");
            int teamType = args.QueryInt ("teamType");
            int unlockSlot = player.GetShapeUnlockSlot ();
            // A slot equal to unlockSlot passes; only larger values are refused.
            if (unlockSlot < slot) {
                return ResponseUtil.CommonError ("Data_Error");
            }

            player.SetSlotSkill (slot, 0, teamType);
            return await ResponseUtil.SuccessTask();
        }
    }
}
