/*
 * Handles message 9103, a drone break-through. The drone of the requested class must exist, have a
 * config for its next level and be at a break point. The break costs are then charged and the
 * break recorded, after which the role's drone cultivation values are refreshed and the client and
 * gift pack system are notified. CMD_DRONE_UPGRADE refuses to level a drone while CheckNeedBreak
 * is true, so this command has to run between those upgrades.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_DRONE_BREAK: RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9103;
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
            // Break costs come from the current level's config, not the next one; the next-level
            // config only proves that a further level exists.
            var lastConfig = DroneLevelConfigCategory.Instance.GetConfig(classId, drone.Level);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            if (!SingleComponent<DroneHelper>.Instance.CheckNeedBreak(role, classId))
                return ResponseUtil.CommonError("Data_Error");

            // Both checks run before either deduction, so a role that is short of either is
            // charged nothing.
            if (!role.CheckCost(1181, lastConfig.BreakCost))
                return ResponseUtil.CommonError("NotEnough_Item");

            if (!role.CheckGold(lastConfig.BreakGold))
                return ResponseUtil.CommonError("NotEnough_Gold");

            role.Cost(1181, lastConfig.BreakCost, "无人机");
            role.Cost(1001, lastConfig.BreakGold, "无人机");

            drone.BreakLevel = lastConfig.Index;


            role.CultivateData.RefreshDrone();

            role.AddExtraMessage(ExtraMessageType.RefreshCultivateInfo, (long)CultivateType.DroneValue);

            GiftPackComponentSystem.TryPushDrone(SingleComponent<GiftPackComponent>.Instance, role);
            return ResponseUtil.Success;

        }
    }
}
