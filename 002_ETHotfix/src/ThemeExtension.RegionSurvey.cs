using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 区域调查：the members CMD_THEME_REGION_SURVEY calls. Guessed where no file shows the rule: the survey's
	/// six regions are the area rows of the theme's Group in Order; a region's task is drawn by Weight from its
	/// area's TaskPool; a day is the game day's number; the first 3 refreshes of a day are free (as the command's
	/// CommitSurveyRefresh); a hero adds the BonusPercent of the first bonus row (TargetType 1) of its quality for
	/// the task's star, the shape that of TargetType 2, the clue its BonusPercent when NeedCount heroes are of the
	/// race CondValue; percents are tenths of a thousandth as the snapshot counts them (×100), capped at +100%, floored.
	/// </summary>
	public static partial class ThemeExtension
	{
		private const int RegionSurveyFreeRefresh = 3;
		private const int RegionSurveyBonusCap = RegionSurveyRewardSnapshot.PercentScale;

		public static int GetRegionSurveyDay()
		{
			return (int)(DateMgr.Game.GetDayStartTime() / 86400);
		}

		public static int GetRegionSurveyRefreshPrice(this ThemeRegionSurvey self, int day)
		{
			return self.GetSurveyRefresh(day).GetPrice(RegionSurveyFreeRefresh, CommonConfig.RegionSurveyRefreshPrices);
		}

		/// <summary>
		/// 每日为需要替换的区域生成任务（同一天内不变）
		/// </summary>
		public static void EnsureRegionSurvey(this ThemeRegionSurvey self)
		{
			var areas = new List<ThemeRegionSurveyAreaConfig>();
			foreach (ThemeRegionSurveyAreaConfig area in ThemeRegionSurveyAreaConfigCategory.Instance.GetAll())
			{
				if (area.Group == self.ID)
				{
					areas.Add(area);
				}
			}
			areas.Sort((a, b) => a.Order.CompareTo(b.Order));
			self.EnsureSurveyDay(GetRegionSurveyDay(), areas.ConvertAll(a => a.Id).ToArray(),
				(region, instance, day) => GenerateSurveyTask(self, region, instance, day));
		}

		public static RegionSurveyTaskData GenerateSurveyTask(ThemeRegionSurvey self, int regionId, long instanceId, int day)
		{
			var area = ThemeRegionSurveyAreaConfigCategory.Instance.Get(regionId);
			var tasks = new List<ThemeRegionSurveyTaskConfig>();
			foreach (ThemeRegionSurveyTaskConfig task in ThemeRegionSurveyTaskConfigCategory.Instance.GetAll())
			{
				if (task.Pool == area.TaskPool)
				{
					tasks.Add(task);
				}
			}
			var config = RandomX.I.Select(tasks, t => t.Weight);
			return RegionSurveyTaskData.CreateReady(regionId, instanceId, config.Id, config.ClueId, config.Star, day);
		}

		/// <summary>
		/// 派遣前的奖励快照：四名角色自己的、未被派遣的英雄，未被占用的形态（0 为不选）
		/// </summary>
		public static RegionSurveyRewardSnapshot PreviewRegionSurvey(Role role, ThemeRegionSurvey theme, RegionSurveyTaskData task, long[] heroes, int shapeId)
		{
			RegionSurveyTaskData.ValidateFormation(heroes, shapeId);
			if (theme.IsSurveyShapeAssigned(shapeId))
			{
				throw new InvalidOperationException("形态已被派遣。");
			}
			var config = ThemeRegionSurveyTaskConfigCategory.Instance.Get(task.TaskConfigId);
			var clue = ThemeRegionSurveyClueConfigCategory.Instance.Get(task.ClueConfigId);
			var heroBonuses = new int[heroes.Length];
			int raceCount = 0;
			for (int i = 0; i < heroes.Length; i++)
			{
				UnitEns unit = role.GetUnit(heroes[i]);
				if (unit == null)
				{
					throw new ArgumentException("不是角色的英雄。");
				}
				if (theme.IsSurveyHeroAssigned(heroes[i]))
				{
					throw new InvalidOperationException("英雄已被派遣。");
				}
				heroBonuses[i] = GetRegionSurveyBonus(1, unit.Quality, task.Star);
				if (clue != null && (int)UnitConfigCategory.Instance.Get(unit.UnitId).UnitRace == clue.CondValue)
				{
					raceCount++;
				}
			}
			int shapeBonus = shapeId > 0 ? GetRegionSurveyBonus(2, 0, task.Star) : 0;
			int clueBonus = clue != null && raceCount >= clue.NeedCount ? clue.BonusPercent * 100 : 0;
			return RegionSurveyRewardSnapshot.Calculate(config.ItemIds, config.Amounts, heroBonuses, shapeBonus, clueBonus, 0,
				RegionSurveyBonusCap, RegionSurveyRoundMode.Floor);
		}

		private static int GetRegionSurveyBonus(int targetType, int quality, int star)
		{
			foreach (ThemeRegionSurveyBonusConfig config in ThemeRegionSurveyBonusConfigCategory.Instance.GetAll())
			{
				if (config.TargetType == targetType && config.Quality == quality && star >= config.StarMin && star <= config.StarMax)
				{
					return config.BonusPercent * 100;
				}
			}
			return 0;
		}

		/// <summary>
		/// 领取的奖励：各任务快照的最终数量，同一物品合并，按 (物品, 数量) 平铺
		/// </summary>
		public static int[] BuildRegionSurveyPayout(RegionSurveyTaskData[] tasks, long now)
		{
			var amounts = new Dictionary<int, long>();
			foreach (var task in tasks)
			{
				int[] items = task.Reward.ItemIds;
				long[] finals = task.Reward.FinalAmounts;
				for (int i = 0; i < items.Length; i++)
				{
					amounts[items[i]] = (amounts.TryGetValue(items[i], out long sum) ? sum : 0) + finals[i];
				}
			}
			var pairs = new List<int>();
			foreach (var pair in amounts)
			{
				pairs.Add(pair.Key);
				pairs.Add((int)Math.Min(pair.Value, int.MaxValue));
			}
			return pairs.ToArray();
		}
	}
}
