/*
 * Handles message 4235, keeping the result of a reset by moving TempSlots over Slots.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_EMBLEM_RESETSAVE : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4235;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iid = args.QueryLong("id");

			var emblem = player.Emblems.Get(iid);
			if (emblem == null)
				return ResponseUtil.CommonError("Data_Error");

			// Null or empty TempSlots means no reset is pending.
			if ((emblem.TempSlots?.Count ?? 0) <= 0)
				return ResponseUtil.CommonError("Emblem_Reset_Empty");

			// The temp skills are read for the log before TempSlots is cleared, since afterwards
			// they exist only as Slots.
			var oldSkillStrs = emblem.GetLogTempSkills();
			emblem.Slots = emblem.TempSlots;
			emblem.TempSlots = null;
			player.LogEmblem(LogType.EmblemResetSave, emblem.ClassId, emblem.Index, emblem.GetQuality(), 0, emblem.Level, emblem.Level, player.Profile.EmblemValue, oldSkillStrs, emblem.GetLogSkills(), "纹章重置");

			return await ResponseUtil.SuccessTask();
		}
	}
}
