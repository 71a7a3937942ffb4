/*
 * Handles message 9105, refunding every star a drone has bought and returning it to star 0, behind
 * a cooldown kept in ResetTime.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DRONE_STAR_RESET : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 9105;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
			var classId = args.QueryInt("id");
			if (classId <= 0 || classId > DroneConfigCategory.Instance.MaxId)
				return ResponseUtil.CommonError("Data_Error");

			var drone = role.DroneContainer.GetDrone(classId);
			if (drone == null)
				return ResponseUtil.CommonError("Data_Error");

			if (drone.ResetTime > DateMgr.Game.Now)
				return ResponseUtil.CommonError("Data_Error");

			var currentLevel = drone.StarLevel;
			var totalCost = 0;
			// Sums the Cost of star configs 1 through StarLevel; for example, StarLevel 3 with
			// costs 10, 20 and 30 refunds 60. A missing config at any of those levels rejects the
			// request before anything changes.
			for(int i = 1; i <= currentLevel; i++)
			{
				var config = DroneStarConfigCategory.Instance.GetConfig(classId, i);
				if (config == null)
					return ResponseUtil.CommonError("Data_Error");

				totalCost += config.Cost;
			}

			// A drone at star 0 sums to 0 and is rejected here, so no cooldown starts for an empty
			// reset.
			if (totalCost == 0)
				return ResponseUtil.CommonError("Data_Error");

			
			// Refunds in item 1182, the same id that CMD_DRONE_STAR_UPGRADE charges.
			role.GiveBonus(1182, totalCost, "无人机");

			drone.StarLevel = 0;
			drone.ResetTime = DateMgr.Game.Now + 259200;

			role.CultivateData.RefreshDrone();

			role.AddExtraMessage(ExtraMessageType.RefreshCultivateInfo, (long)CultivateType.DroneValue);

			GiftPackComponentSystem.TryPushDrone(SingleComponent<GiftPackComponent>.Instance, role);
			return ResponseUtil.Success;

		}
	}
}
