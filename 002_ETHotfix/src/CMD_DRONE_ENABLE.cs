/*
 * Handles message 9106, unlocking a drone. Once the role's total drone score reaches the class's
 * NeedScore, the drone is set to level 1 and the drone values, client message and gift pack push
 * are refreshed.
 */
using ETModel;


namespace ETHotfix
{
	public class CMD_DRONE_ENABLE : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 9106;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
			var classId = args.QueryInt("id");
			if (classId <= 0 || classId > DroneConfigCategory.Instance.MaxId)
				return ResponseUtil.CommonError("Data_Error");

			var totalScore = SingleComponent<DroneHelper>.Instance.GetDroneTotalScore(role);
			
			var config = DroneConfigCategory.Instance.Get(classId);
			if(config == null || totalScore < config.NeedScore)
				return ResponseUtil.CommonError("Data_Error");

			var drone = role.DroneContainer.GetDrone(classId, true);
			// Level 0 means not yet enabled; a drone already at level 1 or above is rejected, so
			// repeating the request cannot reset its progress.
			if (drone.Level >= 1)
				return ResponseUtil.CommonError("Data_Error");


			drone.Level = 1;


			role.CultivateData.RefreshDrone();

			role.AddExtraMessage(ExtraMessageType.RefreshCultivateInfo, (long)CultivateType.DroneValue);

			GiftPackComponentSystem.TryPushDrone(SingleComponent<GiftPackComponent>.Instance, role);
			return ResponseUtil.Success;
		}
	}
}
