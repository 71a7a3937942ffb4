/*
 * Equips a skill into a shape-skill slot for one team type. When no slot is sent it picks a free
 * one, then validates the pairing through the player. Any slot that already held the skill is
 * cleared, so the skill ends up in exactly one slot.
 */
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_CONFIGSKILL:RoleCommand {
        public override ushort GetMsgID() {
            return 7558;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int contextSkill = args.QueryInt ("skill");
            // A missing slot defaults to -1, which triggers the free-slot lookup below. If that
            // lookup also returns a negative slot, the request fails with Data_Error.
            int slot = args.QueryInt ("slot", -1);
            int teamType = args.QueryInt ("teamType");
            if (slot < 0) {
                slot = player.GetFreeSlot (teamType);
            }

            if (slot < 0) {
                return ResponseUtil.CommonError ("Data_Error");
            }

            string cus = player.CheckSetShapeSkill (slot, contextSkill, teamType);
            if (cus != null) {
                return ResponseUtil.CommonError (cus);
            }

            // The old slot is cleared before the new assignment, so the skill never appears twice
            // within one team type.
            int slot2 = player.GetSkillSlot (contextSkill, teamType);
            if (slot2 >= 0) {
                player.SetSlotSkill (slot2, 0, teamType);
            }

            player.SetSlotSkill (slot, contextSkill, teamType);
            return await ResponseUtil.SuccessTask();
        }
    }
}
