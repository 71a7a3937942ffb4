/*
 * Handles message 4236, refining an emblem by one level. CheckEmblemRefine returns an error key or
 * null; on null, the cost from the refine config for level + 1 is charged and the emblem is
 * upgraded.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_EMBLEM_REFINE : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4236;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iid = args.QueryLong("id");

			var emblem = player.Emblems.Get(iid);
			if (emblem == null)
				return ResponseUtil.CommonError("Data_Error");

			var error = emblem.CheckEmblemRefine(player);
			if (error != null)
				return ResponseUtil.CommonError(error);

			var oldLv = emblem.Level;

			var cfg = EmblemRefineConfigCategory.Instance.Get(emblem.Level + 1);
			player.CostItem(cfg.Item, cfg.Amount, "纹章精炼");

			emblem.UpgradeEmblem();

			// Only an equipped emblem whose Attr is above 0 causes its wearer's stats to refresh.
			if(emblem.Attr > 0 && emblem.IsEquip)
			{
				var unit = player.GetUnit(emblem.Equiper);
				unit.RefreshEmblem();
			}

			// Reaching the refine table's MaxId grants a reward of the class id plus one.
			if (emblem.Level >= EmblemRefineConfigCategory.Instance.MaxId)
				player.Role.AddReward(emblem.IID, emblem.ClassId + 1, 1);

			player.LogEmblem(LogType.EmblemRefine, emblem.ClassId, emblem.Index, emblem.GetQuality(), 0, oldLv, emblem.Level, player.Profile.EmblemValue, null, emblem.GetLogSkills(), "纹章精炼");

			return await ResponseUtil.SuccessTask();
		}
	}
}
