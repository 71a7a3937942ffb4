using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 阵位: the team slots that open as the castle levels up (UnitSlotConfig).
	/// </summary>
	public class SlotHelper : SingleComponent<SlotHelper>
	{
		/// <summary>
		/// The slots that unlock by level above beforeLevel up to level, in ascending Id.
		/// </summary>
		public List<UnitSlotConfig> GetLevelConfigs(int beforeLevel, int level)
		{
			List<UnitSlotConfig> configs = new List<UnitSlotConfig>();
			foreach (UnitSlotConfig config in UnitSlotConfigCategory.Instance.GetSortConfigs())
			{
				if (config.SlotUnlockType == SlotUnlockType.Level && config.SlotUnlockValue > beforeLevel && config.SlotUnlockValue <= level)
				{
					configs.Add(config);
				}
			}
			return configs;
		}

		/// <summary>
		/// The castle's step (its look and animations): how many slots its level has opened. The
		/// castle's unit id doesn't change it.
		/// </summary>
		public int GetSlotStep(int level, int unitId)
		{
			return this.GetLevelConfigs(0, level).Count;
		}

		/// <summary>
		/// One slot of a made-up team (a robot's), as a team export reads it.
		/// </summary>
		public DData BuildSlot(int slot, int unitId, int level, int quality)
		{
			return new DData("Slot", slot, "UnitId", unitId, "Level", level, "Quality", quality);
		}

		/// <summary>
		/// A robot's team (as a player's team reads: "team" with Shape, Icon, TeamType, SlotInfos),
		/// the same for the same seed: the flagship, a robot army, armour and turret, four orange
		/// guards and one orange charger that robots may use. models: unit ids to leave out (another
		/// team of the same robot took them), added to.
		/// </summary>
		public DData BuildRobotTeam(long seed, int teamType, int level, int unitLevel, int quality, List<int> models)
		{
			DData team = new DData();
			List<DData> slotInfos = new List<DData>();
			using (var random = RandomX.Get(seed))
			{
				// 旗舰
				slotInfos.Add(new DData("Slot", 10000, "UnitId", 90001, "Level", level));
				team.Add("Shape", CommonConfig.RobotShape[random.Next(CommonConfig.RobotShape.Length)]);
				slotInfos.Add(this.BuildSlot(301, CommonConfig.RobotArmy[random.Next(CommonConfig.RobotArmy.Length)], level, 2));
				slotInfos.Add(this.BuildSlot(304, CommonConfig.RobotArmor[random.Next(CommonConfig.RobotArmor.Length)], level, 2));
				slotInfos.Add(this.BuildSlot(302, CommonConfig.RobotTurret[random.Next(CommonConfig.RobotTurret.Length)], level, 2));
				AddRobotUnits(random, slotInfos, UnitType.Guard, GlobalConstant.GuardRoboteSlot, 4, unitLevel, quality, models);
				AddRobotUnits(random, slotInfos, UnitType.Charger, GlobalConstant.ChargerRoboteSlot, 1, unitLevel, quality, models);
				team.Add("Icon", 30001);
			}
			team.Add("TeamType", teamType);
			team.Add("SlotInfos", slotInfos);
			return new DData("team", team);
		}

		private static void AddRobotUnits(RandomX random, List<DData> slotInfos, UnitType unitType, int[] slots, int count, int level, int quality, List<int> models)
		{
			List<int> idList = UnitConfigCategory.Instance.GetCheckUnitIdList(unitType, Quality.Orange, UnitCheckType.Robot);
			if (models != null)
			{
				idList.RemoveAll(models.Contains);
			}
			int[] picks = random.SelectNFromM(idList.Count, count);
			for (int i = 0; i < picks.Length; i++)
			{
				int unitId = idList[picks[i]];
				models?.Add(unitId);
				slotInfos.Add(new DData("Slot", slots[i], "UnitId", unitId, "Level", level, "Quality", quality, "HolyItemLv", 0));
			}
		}
	}
}
