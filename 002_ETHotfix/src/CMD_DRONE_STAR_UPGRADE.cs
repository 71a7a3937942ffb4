/*
 * Handles message 9104, raising a drone's star level by one. The next star config must exist, the
 * role's total drone score must meet that config's NeedScore, and item 1182 must cover its Cost.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_DRONE_STAR_UPGRADE : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 9104;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
            var classId = args.QueryInt("id");
			if (classId <= 0 || classId > DroneConfigCategory.Instance.MaxId)
				return ResponseUtil.CommonError("Data_Error");

			var drone = role.DroneContainer.GetDrone(classId);
			if (drone == null)
				return ResponseUtil.CommonError("Data_Error");



			// Having no config for StarLevel + 1 means the drone is already at its top star.
			var level = drone.StarLevel + 1;
			var config = DroneStarConfigCategory.Instance.GetConfig(classId, level);
			if (config == null)
				return ResponseUtil.CommonError("Data_Error");

			// The score is summed over the role's drones by DroneHelper, the same measure that
			// CMD_DRONE_ENABLE checks.
			var totalScore = SingleComponent<DroneHelper>.Instance.GetDroneTotalScore(role);

			if (totalScore < config.NeedScore)
				return ResponseUtil.CommonError("Data_Error");


			if (!role.CheckCost(1182, config.Cost))
				return ResponseUtil.CommonError("NotEnough_Item");

			role.Cost(1182, config.Cost, "无人机");

			drone.StarLevel = level;

			role.SetTaskMaxRecord(TaskType.DroneStarLv, drone.StarLevel);


		    role.CultivateData.RefreshDrone();

			role.AddExtraMessage(ExtraMessageType.RefreshCultivateInfo, (long) CultivateType.DroneValue);

			GiftPackComponentSystem.TryPushDrone(SingleComponent<GiftPackComponent>.Instance, role);
			return ResponseUtil.Success;
		}
	}
}
