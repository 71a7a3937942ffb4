/*
 * Raises a throne's level by one for message 1741. After CheckThroneUpgrade passes, it charges
 * item 1085 and gold, increments the level, recomputes attributes, tries a gift-pack push and logs
 * the upgrade.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class CMD_THRONE_UPGRADE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1741;
		}

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var key = args.QueryInt("throne");

            string error = SingleComponent<ThroneHelper>.Instance.CheckThroneUpgrade(player, key);
            if (error != null) return ResponseUtil.CommonError(error);

            var throne = player.Thrones.Get(key);

            var quality       = throne.Config().Quality;
            // The cost is looked up before the level increments, so it is the price for the
            // current quality and level.
            var levelConfig = ThroneLevelConfigCategory.Instance.GetConfig(quality, throne.Level);
            player.CostItem(1085, levelConfig.CostStone,  "契物升级");
            player.UseGold(levelConfig.CostGold, "契物升级");

            ++throne.Level;

            throne.RefreshThroneAttr();

            GiftPackComponentSystem.TryPushThrone(SingleComponent<GiftPackComponent>.Instance, player.Role, throne);
            DA.LogThroneUpgrade(throne);

            var msg = await ResponseUtil.SuccessTask();
            return msg;
        }
	}
}
