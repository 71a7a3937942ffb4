/*
 * Handles message 9058 by giving, once per fish the role holds, the config's GetBonusDiamond
 * amount under item id 1002.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FISHING_DIAMOND : RoleCommand
	{
		public override ushort GetMsgID() => 9058;
		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int id = args.QueryInt("id");
			if (role.Fishs.Get(id) is null) return ResponseUtil.CommonError("Data_Error");
			if (role.HasRecord(RecordType.FishingDiamondBonus, id)) return ResponseUtil.CommonError("Reward_Received");
			var config = FishConfigCategory.Instance.Get(id);
			int diamond = config.GetBonusDiamond();
			// The FishingDiamondBonus record is written before the grant, so a repeat request
			// stops at the Reward_Received check.
			role.SetRecord(RecordType.FishingDiamondBonus, id, 1);
			role.GiveBonus(1002, diamond, "钓鱼");
			return ResponseUtil.Success;
		}
	}
}
