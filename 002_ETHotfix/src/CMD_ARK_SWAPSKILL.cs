/*
 * Puts a skill into a slot no higher than the player's unlocked slot. The slot's previous skill
 * moves to where the incoming skill was, so the two trade places within one team type.
 */
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_SWAPSKILL:RoleCommand {
        public override ushort GetMsgID() {
            return 7557;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int contextSkill = args.QueryInt ("skill");
            int slot = args.QueryInt ("slot");
            int teamType = args.QueryInt ("teamType");

            int unlockSlot = player.GetShapeUnlockSlot ();
            if (unlockSlot < slot) {
                return ResponseUtil.CommonError ("Data_Error");
            }

            // Both lookups run before either write, because the first SetSlotSkill would change
            // what they return.
            int oldSkill = player.GetSkill (slot, teamType);
            int slot2 = player.GetSkillSlot (contextSkill, teamType);
            player.SetSlotSkill (slot, contextSkill, teamType);
            player.SetSlotSkill (slot2, oldSkill, teamType);
            return await ResponseUtil.SuccessTask();
        }
    }
}
