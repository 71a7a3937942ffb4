/*
 * Writes a client-supplied slot-to-skill map for one team type. Each key is turned into a slot
 * index and each value is stored as that slot's skill.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_SORTSKILL : RoleCommand {
        public override ushort GetMsgID() {
            return 7554;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData skills = args.QueryData ("skills");
            int teamType = args.QueryInt ("teamType");
            foreach (KeyValuePair<string, object> kv in skills) {
                // Each key goes through RadixHelper.UID, and the result is narrowed to int to give
                // the slot.
                int slot = (int) RadixHelper.UID (kv.Key);
                int skill = skills.QueryInt (kv.Key);
                player.SetSlotSkill (slot, skill, teamType);
            }

            return await ResponseUtil.SuccessTask();
        }
    }
}
