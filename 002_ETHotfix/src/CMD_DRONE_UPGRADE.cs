/*
 * Handles message 9102, raising a drone's level by one. Every slot of the drone must be set and no
 * break-through may be pending. The command charges the next level's LevelCost in item 1181 plus
 * its LevelGold, then clears the slots so the following level needs them set again.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DRONE_UPGRADE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 9102;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			var classId = args.QueryInt("id");
			if (classId <= 0 || classId > DroneConfigCategory.Instance.MaxId)
				return ResponseUtil.CommonError("Data_Error");

			var drone = role.DroneContainer.GetDrone(classId);
			if (drone == null)
				return ResponseUtil.CommonError("Data_Error");

			var level = drone.Level + 1;
			var config = DroneLevelConfigCategory.Instance.GetConfig(classId, level);
			if (config == null)
				return ResponseUtil.CommonError("Data_Error");

			if (!SingleComponent<DroneHelper>.Instance.CheckSlotAllSet(role, classId))
				return ResponseUtil.CommonError("Data_Error");

			// While CheckNeedBreak is true, the drone must go through CMD_DRONE_BREAK first.
			if (SingleComponent<DroneHelper>.Instance.CheckNeedBreak(role, classId))
				return ResponseUtil.CommonError("Data_Error");

			if (!role.CheckCost(1181, config.LevelCost))
				return ResponseUtil.CommonError("NotEnough_Item");

			if (!role.CheckGold(config.LevelGold))
				return ResponseUtil.CommonError("NotEnough_Gold");

			role.Cost(1181, config.LevelCost, "无人机");
			role.Cost(1001, config.LevelGold, "无人机");

			drone.Level = level;

			// Clears slots 1 to 4 one by one, skipping any that are already unset.
			for (int i = 1; i <= 4; i++)
			{
				if (!drone.CheckDroneSlot(i))
					continue;

				drone.SetDroneSlot(i, false);
			}

			role.SetTaskMaxRecord(TaskType.DroneLv, drone.Level);

			role.CultivateData.RefreshDrone();

			role.AddExtraMessage(ExtraMessageType.RefreshCultivateInfo, (long)CultivateType.DroneValue);

			GiftPackComponentSystem.TryPushDrone(SingleComponent<GiftPackComponent>.Instance, role);
			return ResponseUtil.Success;
		}
	}
}
