/*
 * Handles CastlePeak requests. Matching, opponent loading, battle start and ranking lists are
 * forwarded to CastlePeakSystem with the CastlePeakComponent singleton. Worship, god upgrades and
 * reward claims are handled here against the role's CastlePeakInfo. Each claim handler sets its
 * flag on CastlePeakInfo before granting the bonus, so each region or reward pays once.
 */
using System;
using ETModel;

namespace ETHotfix {
	public class CMD_CASTLEPEAK_MATCH : RoleCommand {
		public override ushort GetMsgID() {
			return 8000;
		}

		/// <summary>
		/// Forwarders return the system's task unawaited, so its response becomes the command's
		/// response.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args) {
			return CastlePeakSystem.CMD_CASTLEPEAK_MATCH(SingleComponent<CastlePeakComponent>.Instance, role, args);
		}
	}
	
	public class CMD_CASTLEPEAK_LOAD_OPPONENT : RoleCommand {
		public override ushort GetMsgID() {
			return 8001;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args) {
			return CastlePeakSystem.CMD_CASTLEPEAK_LOAD_OPPONENT(SingleComponent<CastlePeakComponent>.Instance, role, args);
		}
	}

	public class CMD_CASTLEPEAK_STARTBATTLE : RoleCommand {
		public override ushort GetMsgID() {
			return 8002;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args) {
			return CastlePeakSystem.CMD_CASTLEPEAK_STARTBATTLE(SingleComponent<CastlePeakComponent>.Instance, role, args);
		}
	}
	
	public class CMD_CASTLEPEAK_GET_LIST : RoleCommand {
		public override ushort GetMsgID() {
			return 8003;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args) {
			return CastlePeakSystem.CMD_CASTLEPEAK_GET_LIST(SingleComponent<CastlePeakComponent>.Instance, role, args);
		}
	}
	
	public class CMD_CASTLEPEAK_GET_TOPLIST : RoleCommand {
		public override ushort GetMsgID() {
			return 8004;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args) {
			return CastlePeakSystem.CMD_CASTLEPEAK_GET_TOPLIST(SingleComponent<CastlePeakComponent>.Instance, role, args);
		}
	}

	public class CMD_CASTLEPEAK_WORSHIP : RoleCommand {
		public override ushort GetMsgID() {
			return 8005;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args) {
			int region = args.QueryInt("region");
			// The region must be listed in CommonConfig.CastlePeakWorship and not yet worshipped.
			// Either failure gives the same CastlePeak_No_Worship error.
			if (ListHelper.Contains(CommonConfig.CastlePeakWorship, region) && !role.CastlePeakInfo.CheckWorship(region)) {
				role.CastlePeakInfo.SetWorship(region);
				// CastlePeakWorshipReward holds the item id at index 0 and the amount at index 1.
				role.GiveBonus(CommonConfig.CastlePeakWorshipReward[0], CommonConfig.CastlePeakWorshipReward[1], "堡垒之巅");
				return ResponseUtil.Success;
			}
			
			return ResponseUtil.CommonError("CastlePeak_No_Worship");
		}
	}
	
	public class CMD_CASTLEPEAK_GOD : RoleCommand {
		public override ushort GetMsgID() {
			return 8006;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args) {
			// Upgrades one step at a time: the next order is the current God value plus one, and a
			// missing config for that order is refused.
			int order = role.CastlePeakInfo.God + 1;
			var config = CastlePeakGodConfigCategory.Instance.Get(order);
			if (config == null) {
				return ResponseUtil.CommonError("Data_Error");
			}

			// Item 1131 and gold are both checked before either is spent, so a failed check
			// consumes nothing.
			if (role.GetItemNum(1131) < config.Essence) {
				return ResponseUtil.CommonError("NotEnough_Material");
			}

			if (!role.CheckGold(config.Gold)) {
				return ResponseUtil.CommonError("NotEnough_Gold");
			}
			
			role.CostItem(1131, config.Essence, "堡垒之巅");
			role.UseGold(config.Gold, "堡垒之巅");
			role.CastlePeakInfo.God = order;
			// Attributes are refreshed after God is updated, so they reflect the new order.
			role.CultivateData.RefreshCastlePeakGodAttr();
			role.AddExtraMessage(11, 21L);
			DA.LogCastlePeakGod(role.Player, order);
			return ResponseUtil.Success;
		}
	}

	public class CMD_CASTLEPEAK_REWARD : RoleCommand {
		public override ushort GetMsgID() {
			return 8007;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args) {
			int id = args.QueryInt("id");
			var info = role.CastlePeakInfo;
			// The task flag picks between score-task rewards and region rewards. Both paths record
			// the claim before granting.
			if (args.QueryBoolean("task")) {
				if (info.CheckTaskReward(id)) {
					return ResponseUtil.CommonError("Activity_Bonused");
				}

				var config = CastlePeakTaskRewardConfigCategory.Instance.Get(id);
				if (config == null) {
					return ResponseUtil.CommonError("");
				}

				// Tasks with Region 7 or above compare against MaxGodScore; the rest compare
				// against MaxScore.
				int v = config.Region >= 7 ? info.MaxGodScore : info.MaxScore;
				var (region, score) = CastlePeakConfig.ParseScore(v);
				// ParseScore splits the stored value into region and score. The goal is met when
				// the region is higher, or equal with enough score. Example: a task at region 3,
				// score 500 fails with (3, 400) and passes with (4, 0).
				if (region < config.Region || (region == config.Region && score < config.Score)) {
					return ResponseUtil.CommonError("Activity_NotFinish");
				}
				
				info.SetTaskReward(id);
				role.GiveBonus(config.GetBonusInfos(), "堡垒之巅");
				return ResponseUtil.Success;
			}
			
			if (info.CheckRegionReward(id)) {
				return ResponseUtil.CommonError("Activity_Bonused");
			}
			
			var config2 = CastlePeakRegionRewardConfigCategory.Instance.Get(id);
			if (config2 == null) {
				return ResponseUtil.CommonError("");
			}

			// Region rewards take the larger of the two stored values, parse out its region, and
			// require that region to reach the reward's Id.
			int maxRegion = CastlePeakConfig.ParseScore(Math.Max(info.MaxScore, info.MaxGodScore)).Item1;
			if (maxRegion < config2.Id) {
				return ResponseUtil.CommonError("Activity_NotFinish");
			}
			
			info.SetRegionReward(id);
			role.GiveBonus(config2.GetBonusInfos(), "堡垒之巅");
			return ResponseUtil.Success;
		}
	}
	
	public class CMD_CASTLEPEAK_WORSHIP_All : RoleCommand {
		public override ushort GetMsgID() {
			return 8028;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args) {
			var info = CommonConfig.CastlePeakWorshipReward;
			// Claims every listed region not yet worshipped, one reward each. It returns the bonus
			// export even when no region was new.
			foreach (var region in CommonConfig.CastlePeakWorship) {
				if (!role.CastlePeakInfo.CheckWorship(region)) {
					role.CastlePeakInfo.SetWorship(region);
					role.GiveBonus(info[0], info[1], "堡垒之巅");
				}
			}

			return new DData("bonus", role.ExportBonus());
		}
	}
}
