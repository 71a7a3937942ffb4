/*
 * Handles message 4234, rerolling an emblem's skills for gold (id 1001) plus an item priced by
 * quality. Each reset adds one RareValue, which CMD_EMBLEM_SELECT spends.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_EMBLEM_RESET : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4234;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iid = args.QueryLong("id");

			var emblem = player.Emblems.Get(iid);
			if (emblem == null)
				return ResponseUtil.CommonError("Data_Error");

			var error = emblem.CheckEmblemReset(player);
			if (error != null)
				return ResponseUtil.CommonError(error);


			var quality = emblem.GetQuality();
			var cfg = EmblemResetConfigCategory.Instance.Get(quality);

			player.CostItem(1001, cfg.Gold, "纹章重置");
			player.CostItem(cfg.Item, cfg.Amount, "纹章重置");

			emblem.RareValue += 1;
			emblem.Generate();

			// The log records both the current and the temp skills; CMD_EMBLEM_RESETSAVE later
			// moves TempSlots into Slots.
			player.LogEmblem(LogType.EmblemReset, emblem.ClassId, emblem.Index, emblem.GetQuality(), 0, emblem.Level, emblem.Level, player.Profile.EmblemValue, emblem.GetLogSkills(), emblem.GetLogTempSkills(), "纹章重置");

			return await ResponseUtil.SuccessTask();
		}
	}
}
