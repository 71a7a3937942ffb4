/*
 * Handles message 9059 by raising a fish's level as far as its accumulated FishExp allows, then
 * refreshing the role's fish attributes and adding an extra message.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FISHING_FISH_UPGRADE : RoleCommand
	{
		public override ushort GetMsgID() => 9059;
		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int id = args.QueryInt("id");
			var obj = role.Fishs.Get(id);
			if (obj is null) return ResponseUtil.CommonError("Data_Error");
			var config = FishConfigCategory.Instance.Get(id);
			var config2 = config.GetAttrConfig(obj.FishLevel);
			int max_level = config.GetMaxLevel();
			if (obj.FishLevel >= max_level) return ResponseUtil.CommonError("Fishing_Fish_MaxLevel");
			if (obj.FishExp < config2.Exp) return ResponseUtil.CommonError("NotEnough_Material");
			// FishExp is compared, not spent: at level 1 with Exp 10, 30 and 50 for levels 1 to 3,
			// FishExp 35 and max level 5, the loop climbs to level 3 and stops; reaching max_level
			// also stops it.
			while (true)
			{
				obj.FishLevel++;
				if (obj.FishLevel >= max_level) break;
				config2 = config.GetAttrConfig(obj.FishLevel);
				if (obj.FishExp < config2.Exp) break;
			}
			role.CultivateData.RefreshFishsAttr();
			role.AddExtraMessage(11, 42L);
			return ResponseUtil.Success;
		}
	}
}
