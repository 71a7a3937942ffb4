/*
 * Helpers for trial tower progress and team rules. Progress is packed as storey * 100 + wave in
 * SingleLevel or AllLevel, chosen by isSingle, and the storey, wave, reward and pass checks all
 * decode that form. The team helpers enforce slot rules for team 39, find free slots in the
 * TrialTower_1 team, and rebuild a saved team DData so that one wave's hero sits in slot 101 with
 * the castle and armor supports. GetTodayType picks the day's mode from the configured weekdays.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ETModel;

namespace ETHotfix
{
	public static class TrialTowerExtension
	{
        /// <summary>
        /// 获得当前关

        /// </summary>
        /// <returns></returns>
        public static int GetStorey(this TrialTowerInfo self,bool isSingle)
		{
			if (isSingle)
			{
				// For example, 1203 decodes to storey 12, and GetWave gives wave 3 from the same
				// value.
				return self.SingleLevel / 100;
			}
			return self.AllLevel / 100;
		}

		/// <summary>
		/// 获得当前波

		/// </summary>
		/// <returns></returns>
		public static int GetWave(this TrialTowerInfo self,bool isSingle)
		{
			if (isSingle)
			{
				return self.SingleLevel % 100;
			}
			return self.AllLevel % 100;
		}

		/// <summary>
		/// 设置当前关卡

		/// </summary>
		public static void SetLevel(this TrialTowerInfo self, bool isSingle,int storey, int wave)
		{
			if (isSingle)
			{
				// A wave must stay below 100, or it spills into the storey part. For example,
				// storey 12 and wave 3 store 1203.
				self.SingleLevel = storey * 100 + wave;
				return;
			}

			self.AllLevel = storey * 100 + wave;
		}

		/// <summary>
		/// 重置每日自动挑战数据

		/// </summary>
		/// <param name="self"></param>
		public static void ResetDailyData(this TrialTowerInfo self,bool isSingle)
		{
			if (isSingle)
			{
				// Only the selected mode's daily flags are cleared.
				self.DailySingleFags = 0;				
				return;
			}
			self.DailyAllFags = 0;
			
		}


		/// <summary>
		/// 检查是否可以领取奖励
		/// </summary>

		public static bool CanClaimReward(this TrialTowerInfo self,bool isSingle, int storey, int index)
		{
			// A reward whose wave bit is already set cannot be claimed. A storey below the current
			// one is always claimable. On the current storey, the wave must reach
			// TrialTowerStageRewardIndex[index]. For example, at 1205 a threshold of 5 is
			// claimable and 6 is not.
			if (self.CheckWaveBit(isSingle,storey, index))
				return false;

			int myStorey = self.GetStorey(isSingle);
			if (myStorey > storey)
				return true;

			if (myStorey == storey && self.GetWave(isSingle) >= CommonConfig.TrialTowerStageRewardIndex[index])
				return true;

			return false;
		}

		/// <summary>
		/// 获得今天活动演示
		/// 获得今天活动演示  0是单机挑战 1是全部挑战
		/// </summary>

		public static int GetTodayType()
		{
			// Returns 0 when today's weekday is listed in TrialTowerOpenTimeSingle, and 1
			// otherwise.
			int w = DateMgr.Game.GetDayOfWeek();
                for (int i = 0; i < CommonConfig.TrialTowerOpenTimeSingle.Length; i ++)
				{
					if (w == CommonConfig.TrialTowerOpenTimeSingle[i])
					{
						return 0;
					}
				}
			return 1;
		}

		/// <summary>
		/// 是否通过了某个关卡
		/// </summary>

		public static bool CheckPassStorey(this TrialTowerInfo self,bool isSingle, int checkStorey)
		{
			// A storey counts as passed only when the current storey is strictly greater than it.
			return self.GetStorey(isSingle) > checkStorey;
		}

		/// <summary>
		/// 每日重置
		/// </summary>
		public static void UpdateDaily(this TrialTowerInfo self)
        {
            self.OnDaily();
        }

        public static string CheckTeamRule(this int teamNo, int slot, UnitEns ens, TeamEns teamEns)
        {
            // Only team 39 has rules. The result is a localization key naming the refusal, or null
            // when the change is allowed.
            if (teamNo == 39)
            {
                int setSlot = teamEns.GetSlot(ens.IID);
                int guardCount = teamEns.GetGuardCount();
				//单机挑战最后已经剩下一个英雄了
				if (setSlot == 101 && guardCount == 1)
				{
                    return "TrialTower_OneHeroNoChange";
                }

                // A unit whose setSlot is nonzero may not be moved into an empty target slot.
                UnitEns ensTarget = teamEns.GetUnit(slot);
                if (ensTarget == null && setSlot != 0)
                {
                    return "TrialTower_NoChange"; //该目标位置未上阵单位，无法替换
                }

                // Armor units pass once the checks above are cleared. Other units need a target
                // listed in TrialTowerSingleSlot other than 304.
                UnitType type = ens.Config().UnitType;
                if (type == UnitType.Armor)
                {
                    return null;
                }

                foreach (var s in GlobalConstant.TrialTowerSingleSlot)
                {
                    if (slot == s && slot != 304)
                    {
                        return null;
                    }
                }

                return "Unit_Up_Full"; //单机挑战只能上阵英雄或者圣物
            }
            return null;
        }

        /// <summary>
        /// 获得一个空位置
        /// </summary>

        public static int GetFreeSlotId(this TrialTowerInfo self, UnitType type)
        {
            // Returns 0 when there is no team or no free slot. Armor can only go to slot 304, and
            // other units take the first empty slot in TrialTowerSingleSlot order, skipping 304.
            TeamEns teamEns = self.Domain.GetTeam(TeamType.TrialTower_1);
            if (teamEns == null)
            {
                return 0;
            }
            if (type == UnitType.Armor)
            {
                UnitEns ens = teamEns.GetUnit(304);

                if (ens == null)
                {
                    return 304;
                }
            }
            else
            {
                foreach (var i in GlobalConstant.TrialTowerSingleSlot)
                {
                    if (teamEns.GetUnit(i) == null)
                    {
                        if (i == 304)
                        {
                            continue;
                        }

                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 返回试炼塔单机玩法_玩家英雄数量
        /// </summary>
        public static int GetTrialTowerSinglePlayerWave(DData teamData)
        {
            // Counts SlotInfos entries placed in slots 101, 102 or 103.
            DData dataTeam = teamData.QueryData("team");
            
            int sum = 0;
            List<DData> ddSlotInfos = dataTeam.QueryDataList("SlotInfos", false);
            for (int i = 0; i < ddSlotInfos.Count; i++)
            {
                var dd = ddSlotInfos[i];
                int slot = dd.QueryInt("Slot");
                if (slot == 101 || slot == 102 || slot == 103)
                {
                    sum++;
                }
            }
            return sum;
        }

        /// <summary>
        /// 获得单机玩法的阵容队伍
        /// </summary>
        public static DData GetTrialTowerSingleTeamDb(this DData teamData, int wave, int shape)
        {
            DData dataTeam = teamData.QueryData("team");

            DData dataCastleSupport = dataTeam.QueryData("CastleSupport");
            DData dataArmorSupport = dataTeam.QueryData("ArmorSupport");

            // When no SaveSupport list is stored, SlotInfos is split by slot: 10000 becomes the
            // castle support, 304 the armor support, and 101 to 103 the hero list, which keeps
            // SlotInfos order. Later calls reuse the saved list.
            List<DData> dataHeroSupports = dataTeam.QueryDataList("SaveSupport", false);
            if (dataHeroSupports == null)
            {
                dataHeroSupports = new List<DData>();
                List<DData> ddSlotInfos = dataTeam.QueryDataList("SlotInfos", false);
                for (int i = 0; i < ddSlotInfos.Count; i++)
                {
                    var dd = ddSlotInfos[i];
                    int slot = dd.QueryInt("Slot");
                    if (slot == 10000)
                    {
                        dataCastleSupport = dd;
                        continue;
                    }
                    if (slot == 304)
                    {
                        dataArmorSupport = dd;
                        continue;
                    }
                    if (slot == 101 || slot == 102 ||
                        slot == 103)
                    {
                        dataHeroSupports.Add(dd);
                    }
                }
            }
            
            List<DData> slotInfos = new List<DData>();

            // wave is a zero-based index into the saved heroes and must be below their count. For
            // example, with heroes saved from 101, 102 and 103, wave 1 moves the former 102 entry
            // into slot 101.
            DData dataHero = dataHeroSupports[wave];
            dataHero.Set("Slot", 101);
            slotInfos.Add(dataHero);
            slotInfos.Add(dataCastleSupport);
            if (dataArmorSupport != null)
            {
                slotInfos.Add(dataArmorSupport);
            }

            // SlotInfos is reduced to the chosen hero, the castle support and, if present, the
            // armor support. teamData itself is updated and returned.
            dataTeam.Set("SlotInfos", slotInfos);
            dataTeam.Set("SaveSupport", dataHeroSupports);
            dataTeam.Set("Shape", shape);
            //设置据点，英雄，圣物支援
            dataTeam.Set("CastleSupport", dataCastleSupport);
            dataTeam.Set("ArmorSupport", dataArmorSupport);

            teamData.Set("team", dataTeam);
            return teamData;
        }

#region Reset
		/// <summary>
		/// With Conditional("DEBUG"), calls to this method are removed from builds that do not
		/// define DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		public static void ReSet(this TrialTowerInfo self)
		{
			TrialTowerInfo.SingleWaveFlags.Reset(self, 605);
			TrialTowerInfo.AllWaveFlags.Reset(self, 605);
			TrialTowerInfo.SingleWaveServer.Reset(self, 200);
			TrialTowerInfo.AllWaveServer.Reset(self, 200);
		}
    #endregion
	}
}
