/*
 * Handles client commands for several event themes. These are a weighted draw with a forced-result
 * counter, a kite minigame, a market draw whose selected draw token is refilled, a stacking game
 * settled by replaying client actions, and boss battles with sweeps. The kite minigame's start and
 * balance are paired by a one-time seed, and its reported results must pass a chain of consistency
 * checks. Most commands load the theme by the id in args and validate through a Check helper or
 * inline tests. They then spend diamonds or items, update theme counters, grant rewards through
 * the role, and return either a ResponseUtil error or result data.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		#region 瑶光/元宵活动

		/// <summary>
		/// Returns (null, false) only when the theme has no draw prop category. Otherwise it
		/// charges num of the cost item, grants extra items, runs num draws, and returns the
		/// exported bonus with one entry added per draw.
		/// </summary>
		private static (DData, bool) DoSpringOutingDraw(this ThemeComponent self, Role role, SpringOutingDraw theme, int num, int pool = 0, int scoreValue = 1)
		{
			var config = theme.GetConfig();
			var drawCfg = config.GetCategory3<ThemeDrawPropConfigCategory>();
			if (drawCfg == null)
				return (null, false);
			role.CostItem(config.GetItem(), num, config.Name);
			var cfgItems = config.GetItems();
			// Only indices present in both arrays are used. With 3 config items and 2 extra counts
			// {5, 0}, a 10-draw batch gives 50 of cfgItems[0] and nothing of cfgItems[1].
			var extraItemNum = Math.Min(cfgItems.Length, CommonConfig.SpringOutingDrawExtraItems.Length);
			for (int i = 0; i < extraItemNum; i++)
			{
				if (CommonConfig.SpringOutingDrawExtraItems[i] > 0)
				{
					role.GiveBonus(cfgItems[i], CommonConfig.SpringOutingDrawExtraItems[i] * num, config.Name);
				}
			}
			// The bonus is exported after the extra items and before the draws. Each draw result
			// is then added by hand under a freshly generated uid.
			var bonusInfo = role.ExportBonus();

			theme.ProgValue += num;
			theme.ProgValue2 += num * scoreValue;
			theme.ProgValue3 += num;
			// A pool of zero or less falls back to the theme's own ID as the pool key.
			pool = pool > 0 ? pool : theme.ID;
			var pools = drawCfg.GetConfigs(pool);
			var weights = drawCfg.GetWeights(pool);
			for (int i = 0; i < num; i++)
			{
				theme.DrawCount++; //必中保底次数
				int index = 0;
				// DrawCount counts draws since the last entry-0 result. On the 200th such draw the
				// random pick is skipped and index stays 0, so entry 0 comes at least once every
				// 200 draws.
				if (theme.DrawCount < 200)
					index = RandomX.I.Select(weights);
				// The counter resets on any entry-0 result, whether it was rolled or forced.
				if (index == 0)
					theme.DrawCount = 0;
				var cfg = pools[index];
				role.GiveBonus(cfg.ItemId, cfg.Num, config.Name, 1);
				if (cfg.IsBroadcast)
				{
					role.Player.Horn(HornType.SpringOutingDraw, role.Name, cfg.ItemId, cfg.Num);
				}
				var uid = IdGenerater.GenerateId();
				bonusInfo.Add(uid.UID(), RewardInfo.Create(uid, cfg.ItemId, cfg.Num).Export());
			}

			// The daily record takes the whole batch at once, not once per draw.
			role.AddDailyRecord(Daily.DrawCount, num);

			//排行榜
			var score = config.GetStepTime(theme);
			// The rank call gets the accumulated ProgValue2 and a step-time value read from the
			// config for this theme.
			TryInsertRank(self, role, theme, theme.ProgValue2 * scoreValue, score);
			return (bonusInfo, true);
		}

		/// <summary>
		/// 瑶光/元宵 抽取奖池
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_DRAW_CHANGE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<SpringOutingDraw>(args.QueryInt(DKey.Id));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var pool = args.QueryInt("pool");
			var cfgs = theme.GetConfigs();
			if (!cfgs.ContainsKey(pool))
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			// The pool is stored only after it is confirmed to be a key of the theme's configs.
			// Later draws can then pick it up.
			theme.DrawPool = pool;
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 瑶光/元宵 许愿/取消许愿
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_WISH_SELECT(this ThemeComponent self, Role role, DData args)
		{
			var itemNo = args.QueryInt(DKey.Item);
			var theme = role.GetTheme<SpringOutingWish>(args.QueryInt(DKey.Id));
			var cfg = theme.GetCategory().Get(itemNo);
			if (cfg == null)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			var err = CheckSpringOutingWish(self, role, theme, itemNo);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// Acts as a toggle: a selected item is deselected. An unselected item is selected only
			// when its config has no lock, and a locked unselected item still returns success with
			// no change.
			if (theme.CheckBonusSelect(itemNo))
			{
				theme.SetBonusSelect(itemNo, false);
			}
			else if (!(cfg as SpringOutingWishConfig).HasLock)
			{
				theme.SetBonusSelect(itemNo);
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 瑶光/元宵 折纸小游戏开始
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_PAPERKITE_START(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<PaperKite>(args.QueryInt(DKey.Id));
			var err = CheckPaperKiteStart(self, role, theme);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// While the profile tutorial is unfinished, TotalTimes is forced to 0 and JoinTimes is
			// left alone. The balance command reads TotalTimes <= 0 as a tutorial run.
			var isTutorial = !role.Profile.GetTutorialFinish("PaperKite");
			if (!isTutorial)
			{
				++theme.JoinTimes;
				++theme.TotalTimes;
			}
			else
			{
				theme.TotalTimes = 0;
			}

			// The seed is the session id the balance command must echo back.
			theme.Seed = IdGenerater.GenerateId();
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 瑶光/元宵 折纸小游戏结算
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_PAPERKITE_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<PaperKite>(args.QueryInt(DKey.Id));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var sessionId = args.QueryLong(DKey.Seed);
			if (sessionId <= 0 || sessionId != theme.Seed)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			// The seed is cleared before any further checks, so one start can be settled at most
			// once even when a later check rejects it.
			theme.Seed = 0;
			var isTutorial = theme.TotalTimes <= 0;
			if (isTutorial)
			{
				return ResponseUtil.Success;
			}

			var score = args.QueryInt(DKey.Score);
			var time = args.QueryFloat(DKey.Time);
			var totalInvincible = args.QueryFloat(DKey.TotalInvincible); //总无敌时间
			int insuranceCount = args.QueryInt("shield");
			int maxCombo = args.QueryInt(DKey.MaxCombo);
			// Any negative reported value rejects the whole result and logs all five values.
			if (score < 0 || time < 0 || totalInvincible < 0 || insuranceCount < 0 || maxCombo < 0)
			{
				role.LogError($"PaperKite 存在负值参数，疑似作弊: score={score} time={time} invincible={totalInvincible} shield={insuranceCount} combo={maxCombo}");
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			}
			// Example: 15 shields are clamped to 10, giving maxCost 13, or 14 with an active VIP.
			// The invincible total is then capped at maxCost + 2 seconds.
			insuranceCount = Math.Min(insuranceCount, 10);
			var maxCost = 3 + insuranceCount;
			var isVip = role.GetThemeByType(ThemeType.AnniversaryVip)?.IsVip ?? false;
			if (isVip)
			{
				++maxCost;
			}
			const float fail = 2f;
			if (totalInvincible > maxCost * 1f + fail)
			{
				role.LogError($"PaperKite 总无敌时间太长，疑似作弊: {totalInvincible} 秒 积分: {score}");
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			}

			var arr = args.QueryIntArray("nums");
			var score2 = 0;
			var costHpCount = 0;
			// nums is read as flat (itemNo, itemNum) pairs. A trailing unpaired value is skipped
			// by the break below.
			for (int i = 0; i < arr.Length; i += 2)
			{
				//假如结束时刚好读取到一轮数据中的道具最后一个值时，也应当作正常结算，因为客户端和服务器仅仅在竞速值和每秒最大竞速值有区分，数值不会有问题。。
				if (i == arr.Length - 1)
				{
					break;
				}

				var itemNo = arr[i];
				var itemNum = arr[i + 1];
				if (itemNum < 0)
				{
					role.LogError($"PaperKite 道具数量为负，疑似作弊: itemNo={itemNo} itemNum={itemNum}");
					return ResponseUtil.CommonError(ErrorCode.Data_Error);
				}

				// Item ids other than 1, 2 and 3 are ignored. Only ids 2 and 3 feed the recomputed
				// score, through the first value of each gift config.
				switch (itemNo)
				{
					case 1: //无敌缓存(盾)，抵御一次受击
						costHpCount += itemNum;
						break;
					case 2: //计分道具
						score2 += (int)CommonConfig.PaperKiteGift1[0] * itemNum;
						break;
					case 3: //计分道具
						score2 += (int)CommonConfig.PaperKiteGift2[0] * itemNum;
						break;
				}
			}

			//得分意外判定，避免强行串改数据造成的作弊(采用更大范围的值判断)
			if ((score2 * 2) < score || costHpCount > maxCost)
			{
				role.LogError($"PaperKite 疑似作弊: 积分: {score}|{score2}  实际扣除血量: {costHpCount}");
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			}

			//防止作弊用户假装飞机受击，总无敌时间应与扣血数量存在准确的比对
			if (costHpCount > 0)
			{
				// Example: 4 hits allow 4 + (2 + 1) = 7 seconds of total invincibility before
				// rejection.
				var countTime = costHpCount * 1f; //只有服务器返回扣减最少1滴血的情况才给无敌时间

				var failTime = (costHpCount * 0.5f) + 1f; //0.5秒是击中小飞机的无敌时间，而这里是完全不符合逻辑的值，没有腾讯验证属性的情况下，无法准确的知道每次击中小飞机的秒数，因此随机加1秒来误差
				if (totalInvincible > countTime + failTime)
				{
					role.LogError($"PaperKite 无敌时间与受击次数不匹配，疑似作弊: totalInvincible={totalInvincible} expectedInvincible={countTime} costHp={costHpCount}");
					return ResponseUtil.CommonError(ErrorCode.Data_Error);
				}
			}
			//没受击也存在无敌时间的情况
			else if (totalInvincible > 1)
			{
				role.LogError($"PaperKite 未受击但存在无敌时间，疑似作弊: totalInvincible={totalInvincible}");
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			}

			//游戏时间和得分率检测，防止作弊者通过加速游戏来刷分
			if (time > 1f)
			{
				//正常游戏时得分率通常在0-10/秒之间，飞机碰撞道具集满时约为20-30/秒，设置50/秒作为异常阈值
				var scoreRate = score / time;
				if (scoreRate > 50f)
				{
					role.LogError($"PaperKite 得分速率异常，疑似作弊: scoreRate={scoreRate:F1}/s score={score} time={time}");
					return ResponseUtil.CommonError(ErrorCode.Data_Error);
				}
			}

			// Scores are added only after every check has passed.
			theme.DailyScore += score;
			theme.TotalScore += score;
			//最高分
			if (score > theme.MaxScore)
			{
				// Cache keeps the shield, time and combo of the best-scoring run only.
				theme.MaxScore = score;
				theme.Cache = new DData();
				theme.Cache.Set("shield", insuranceCount);
				theme.Cache.SetFloat("time", time);
				theme.Cache.SetInt(DKey.MaxCombo, maxCombo);
			}

			//排行榜
			var rankScore = score * 10000 + (9999 - Math.Min(9999, (int)(time * 10)));
			if (rankScore > theme.MaxRankScore)
			{
				theme.MaxRankScore = rankScore;
				// The rank is written only when this run beats the stored best rank score.
				TryInsertRank(self, role, theme, rankScore);
			}

			//成就
			role.AddThemeProg(ThemeType.PaperKite, 1);
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 瑶光/元宵 折纸小游戏购买次数
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_PAPERKITE_BUY(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<PaperKite>(args.QueryInt(DKey.Id));
			var num = args.QueryInt(DKey.Num);
			var err = CheckPaperKiteBuy(self, role, theme, num);
			if (err != null)
				return ResponseUtil.CommonError(err);
			var cfg = theme.GetConfig();
			// Each extra play costs 50 diamonds, so buying 3 costs 150.
			var diamond = num * 50;
			role.UseDiamond(diamond, cfg.Name);
			theme.BuyTimes += num;
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 瑶光/元宵 自动游玩
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_PAPERKITE_AUTO(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<PaperKite>(args.QueryInt(DKey.Id));
			var err = CheckPaperKiteStart(self, role, theme);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// Auto play needs at least three counted plays and both bounds of the auto-score
			// config.
			if (theme.TotalTimes < 3 || CommonConfig.PaperKiteAutoScore.Length < 2)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			// The score is drawn between the two config bounds rather than reported by the client.
			var score = RandomX.I.Next(CommonConfig.PaperKiteAutoScore[0], CommonConfig.PaperKiteAutoScore[1]);
			// Clearing the seed stops any pending manual start from being settled afterwards.
			theme.Seed = 0;
			++theme.JoinTimes;
			++theme.TotalTimes;
			theme.DailyScore += score;
			theme.TotalScore += score;
			//最高分
			if (score > theme.MaxScore)
			{
				theme.MaxScore = score;
				// An auto run has no shield, time or combo details, so the best-run cache is reset
				// to empty.
				theme.Cache = new DData();
			}

			//排行榜
			var rankScore = score * 10000 + (9999 - Math.Min(9999, 600));
			if (rankScore > theme.MaxRankScore)
			{
				theme.MaxRankScore = rankScore;
				TryInsertRank(self, role, theme, rankScore);
			}

			//成就
			role.AddThemeProg(ThemeType.PaperKite, 1);
			// The generated score is returned so the client can show it.
			return new DData("score", score);
		}
		#endregion

		#region 元宵市集活动
		public static async ETTask<DData> CMD_MARKET_DRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketDraw>(args.QueryInt(DKey.Id));
			var num = args.QueryInt(DKey.Num);
			if (num <= 0)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			var err = CheckMarketDraw(self, role, theme, num);
			if (err != null)
				return ResponseUtil.CommonError(err);

			// The score for each draw depends on the theme. Theme 204 uses the amount of the
			// current token's second bonus, or 0 if it has none. Other themes index
			// MarketDrawScore by the token's position among the draw items.
			int[] drawItems = theme.GetConfig().GetItems();
			var score = 0;
			var cfg = theme.GetConfig(theme.DrawToken);
			var nextBonus = cfg.GetBonusInfos();
			var themeId = theme.GetConfig().ThemeId;
			if (themeId == 204)
			{
				score = nextBonus.Count > 1 ? nextBonus[1].Amount : 0;
			}
			else
			{
				score = CommonConfig.MarketDrawScore[GetIndex(drawItems, theme.DrawToken)];
			}
			// nextBonus was read from the current token's config before the draw. A token switch
			// made later by FillDrawToken does not change this batch's rewards.
			var ok = await self.DoDraw(role, theme, num, CommonConfig.MarketDrawExtraItems, theme.DrawToken, score);
			if (!ok)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			// Bonuses from index 1 on are scaled by num. When the config has at most one bonus,
			// the last draw item is credited score * num instead.
			for (int i = 1, n = nextBonus.Count; i < n; i++)
			{
				role.GiveBonus(nextBonus[i].ClassId, nextBonus[i].Amount * num, theme.GetConfig().Name);
			}
			if (nextBonus.Count <= 1)
			{
				role.AddReward(drawItems[^1], score * num);
			}
			role.AddThemeProg(ThemeType.MarketDraw, num);
			// After drawing, an exhausted token is replaced by the first affordable draw item.
			self.FillDrawToken(role, theme);
			return role.ExportBonus();
		}

		/// <summary>
		/// 索引转换
		/// </summary>
		private static int GetIndex(int[] items, int drawToken)
		{
			// Returns the first matching position. A token not found also yields 0, the same as
			// the first item.
			for (int i = 0, n = items.Length; i < n; i++)
			{
				if (drawToken == items[i])
					return i;
			}
			return 0;
		}

		/// <summary>
		/// 填充抽奖钥匙
		/// </summary>
		private static void FillDrawToken(this ThemeComponent self, Role role, MarketDraw theme)
		{
			// The token changes only when the role holds none of the current one.
			var exist = role.GetItemNum(theme.DrawToken);
			if (exist <= 0)
			{
				var items = theme.GetConfig().GetItems();
				// Scans the first four draw items in order and keeps the current token when none
				// can pay a cost of 1.
				for (int i = 0; i < 4; i++)
				{
					if (role.CheckCost(items[i], 1))
					{
						theme.DrawToken = items[i];
						break;
					}
				}
			}
		}

		/// <summary>
		/// 市集 切换道具
		/// </summary>
		public static async ETTask<DData> CMD_MARKET_CHANGETOKEN(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketDraw>(args.QueryInt(DKey.Id));
			var item = args.QueryInt(DKey.Item);
			var err = CheckMarketChange(self, role, theme, item);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// The new token is stored only after CheckMarketChange accepts it.
			theme.DrawToken = item;
			return await ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 市集 兑换
		/// </summary>
		public static async ETTask<DData> CMD_MARKET_EXCHANGE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketDraw>(args.QueryInt(DKey.Id));
			var stepKey = args.QueryInt(DKey.No);
			var num = args.QueryInt(DKey.Num);
			var err = CheckMarketExchange(self, role, theme, stepKey, num);
			if (err != null)
				return ResponseUtil.CommonError(err);
			var configs = theme.GetCategory();
			var cfg = configs.GetConfig(stepKey);
			// Both the diamond cost and the first bonus are multiplied by num. The exchange count
			// for the step is then raised by num.
			role.UseDiamond(cfg.QueryInt("Diamond") * num, theme.GetConfig().Name);
			var bonus = cfg.GetFirstBonus();
			role.GiveBonus(bonus.ClassId, bonus.Amount * num, theme.GetConfig().Name);
			theme.AddExchangeTimes(stepKey, num);
			// Refilled here too, so an empty token can be replaced after exchanging.
			self.FillDrawToken(role, theme);
			return await ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 抽奖
		/// </summary>
		public static async ETTask<DData> CMD_MARKET_STARDRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketStarDraw>(args.QueryInt(DKey.Id));
			var num = args.QueryInt(DKey.Num);
			if (num <= 0)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			var err = CheckCarnivalDraw(self, role, theme, num);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// This variant validates with CheckCarnivalDraw and calls DoDraw with no token or
			// score arguments.
			var ok = await self.DoDraw(role, theme, num, CommonConfig.MarketStarDrawExtraItems);
			if (!ok)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			return role.ExportBonus();
		}
		#endregion

		#region 中秋农皇叠高栈游戏

		public static async ETTask<DData> CMD_MID_AUTUMN_STACK_START(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MidAutumnStack>(args.QueryInt(DKey.Id));
			var err = CheckMidAutumnStackStart(self, role, theme);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// The rules are captured once and stored in the run. Building a throwaway rules object
			// here makes table or constant errors fail at start instead of at balance.
			var rules = MidAutumnStackRules.Capture();
			// Start也执行完整真值链，保证读表/常量错误在开局阶段暴露
			_ = new MidAutumnStackRules(rules);
			// The "N" format gives 32 hex digits with no hyphens.
			var token = Guid.NewGuid().ToString("N");
			var run = new DData(DKey.Token, token);
			// The run record holds everything balance checks later: rules, version, start time,
			// day, rank date and step days.
			run.Set("rules", rules);
			run.Set(DKey.Version, 1);
			run.Set(DKey.Start, DateMgr.Game.Now);
			run.Set(DKey.Day, DateMgr.Game.GetDayStartTime());
			run.Set(DKey.RankDate, theme.StartTime);
			run.Set(DKey.StepDays, theme.StepDays);

			theme.JoinTimes++;
			// Starting replaces any earlier run, so an older token can no longer be balanced.
			theme.Run = run;
			return new DData(run);
		}

		public static async ETTask<DData> CMD_MID_AUTUMN_STACK_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MidAutumnStack>(args.QueryInt(DKey.Id));
			if (theme == null)
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var token = args.QueryString(DKey.Token, null);
			if (string.IsNullOrEmpty(token))
				return ResponseUtil.CommonError("MidAutumnStackInvalid");
			var receipt = theme.Receipt;
			// A repeated balance with the token of the stored receipt returns a copy of that
			// receipt. This check comes before the run and expiry checks.
			if (receipt?.QueryString(DKey.Token, null) == token)
				return new DData(receipt);
			var run = theme.Run;
			// Token and version must match what start wrote.
			if (run == null || run.QueryString(DKey.Token, null) != token || run.QueryInt(DKey.Version) != 1)
				return ResponseUtil.CommonError("MidAutumnStackInvalid");
			if (theme.IsExpired())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			// A run started under a different theme start time cannot be settled.
			if (run.QueryLong(DKey.RankDate) != theme.StartTime)
				return ResponseUtil.CommonError("MidAutumnStackExpiredRun");

			var actions = args.QueryDataArray(DKey.Actions);
			// Between 1 and 10000 actions are accepted.
			if (actions == null || actions.Length == 0 || actions.Length > 10000)
				return ResponseUtil.CommonError("MidAutumnStackInvalid");
			var rules = new MidAutumnStackRules(run.QueryIntArray("rules"));
			// Each action time must not exceed (seconds since start + 2) * 1000. A run started 30
			// s ago accepts times up to 32000.
			var maxAccepted = (DateMgr.Game.Now - run.QueryLong(DKey.Start) + 2L) * 1000L;
			// An OverflowException thrown while applying actions counts as an invalid run, not a
			// failure.
			try
			{
				foreach (var action in actions)
				{
					if (action == null || action.QueryLong(DKey.Time) > maxAccepted
						|| !rules.Apply(action.QueryInt(DKey.Action), action.QueryLong(DKey.Time)))
						return ResponseUtil.CommonError("MidAutumnStackInvalid");
				}
			}
			catch (OverflowException)
			{
				return ResponseUtil.CommonError("MidAutumnStackInvalid");
			}
			if (!rules.Finished)
				return ResponseUtil.CommonError("MidAutumnStackInvalid");
			// A run already accounted but without a matching receipt must replay to exactly the
			// accepted score and layers.
			if (run.QueryInt(DKey.Accounted) != 0
				&& (run.QueryInt(DKey.AcceptedScore) != rules.Score || run.QueryInt(DKey.AcceptedLayers) != rules.Layers))
				return ResponseUtil.CommonError("MidAutumnStackInvalid");
			// Scores are credited only once per run. The checked additions throw on overflow
			// instead of wrapping.
			if (run.QueryInt(DKey.Accounted) == 0)
			{
				var daily = checked(theme.DailyScore + rules.Score);
				var total = checked(theme.TotalScore + rules.Score);
				// ProgValue holds the latest run's score, while MaxScore keeps the highest.
				theme.ProgValue = rules.Score;
				theme.DailyScore = daily;
				theme.TotalScore = total;
				theme.MaxScore = Math.Max(theme.MaxScore, rules.Score);

				// A new copy of the run with the accounted flag replaces theme.Run. This marks the
				// run as settled before the rank and bonus steps.
				var accounted = new DData(run);
				accounted.Set(DKey.Accounted, 1);
				accounted.Set(DKey.AcceptedScore, rules.Score);
				accounted.Set(DKey.AcceptedLayers, rules.Layers);
				theme.Run = accounted;
			}
			// ProgValue2 is the best score, and the rank is written only when it improves, using
			// the run's rank date.
			if (rules.Score > theme.ProgValue2)
			{
				TryInsertRank(self, role, theme, rules.Score, run.QueryLong(DKey.RankDate));
				theme.ProgValue2 = rules.Score;
			}

			var day = theme.StepDays;
			// The bonus task for the current step day runs when its check returns no error.
			if (self.CheckBonusTask(role, theme.ID, day) == null)
				self.GetHandler(theme.ID).DoBonusTask(role, day);
			var returned = new DData(DKey.Token, token, DKey.Score, rules.Score, DKey.Best, theme.ProgValue2, DKey.Layers, rules.Layers);
			returned.Set(DKey.Bonus, role.ExportBonus());
			// The receipt is stored so a repeat with the same token returns it, and a copy is sent
			// back.
			theme.Receipt = returned;
			return new DData(returned);
		}

		public static async ETTask<DData> CMD_MID_AUTUMN_STACK_BUY_TIMES(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MidAutumnStack>(args.QueryInt(DKey.Id));
			var num = args.QueryInt(DKey.Num);
			var err = CheckMidAutumnStackBuy(self, role, theme, num);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// Each extra play costs 50 diamonds.
			role.UseDiamond(num * 50, theme.GetConfig().Name);
			theme.BuyTimes += num;
			return ResponseUtil.Success;
		}
		#endregion

		#region 活动Boss
		public static async ETTask MSG_CS2G_THEME_BOSS_SYNC(this ThemeComponent self, DData args)
		{
			// Does nothing when no boss handler exists for the id.
			var handler = self.GetHandler<Theme_ThemeBoss>(args.QueryInt(DKey.Id));
			handler?.Import(args);
            await ETTask.CompletedTask;
		}

		public static async ETTask<DData> CMD_THEME_BOSS_BATTLE(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.Id);
			var handler = self.GetHandler<Theme_ThemeBoss>(id);
			if (handler == null)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			var theme = role.GetTheme<ThemeBoss>(id);
			if (theme?.IsOpening() != true)
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var err = handler.CheckChallenge(theme);
			if (!string.IsNullOrEmpty(err))
				return ResponseUtil.CommonError(err);
			var player = role.Player;
			var battleId = IdGenerater.GenerateId();
			var battleType = BattleType.ThemeBoss;
			// The battle is registered before the battle query and removed once a result comes
			// back.
			player.AddBattle(battleType, battleId);

			//追加无双团魅影效果
			bool isVip = false;
			Fix64 tDam = 0;
			var main = role.GetTheme(theme.GetConfig().Group.Main.Id);
			var group = main.GetConfig().Group;
			// Every theme in the main group is scanned. The last unexpired AnniversaryVip found
			// decides isVip and turns on the config damage bonus. Otherwise tDam stays 0.
			foreach (var cfg in group.GetValues())
			{
				var groupTheme = role.GetTheme(cfg.Id);
				if (groupTheme != null && !groupTheme.IsExpired() && groupTheme is AnniversaryVip)
				{
					isVip = groupTheme.IsVip;
					tDam = CommonConfig.AnniversaryVipBossDamage;
				}
			}
			// Both values travel to the battle query inside args.
			args.SetFix64("tDam", tDam);
			args.SetBoolean("tVip", isVip);

			var result = await BattleHelper.QueryBattle(battleType, player, args);
			if (result.IsSuccess() == false)
				return result;
			var resultDb = result.QueryData("resultDb");
			var logDb = result.QueryData("logDb");
			// Step and damage come from the battle log, not from client input.
			var step = logDb.QueryInt("checkStep");
			var damage = logDb.QueryLong("checkDamage");
			
			player.RemoveBattle(battleType);
			// The anniversary game variant is settled by its own handler. Card-collect progress is
			// added only when that succeeds.
			if (theme is AnniversaryGame game)
			{
				var returned = await (handler as Theme_AnniversaryGame).DoChallengeAsync(role, game, damage, step, battleId, resultDb);
				if (returned.IsSuccess())
					role.AddThemeProg(ThemeType.CollectCard, 1);
				return returned;
			}
			
			// The handler records the damage first. If that fails, no theme field is changed.
			var add = await handler.AddDamageAsync(role, damage);
			if (add.IsSuccess() == false)
				return add;
			theme.BattleUse++;
			theme.AccuDamage += damage;
			// The accumulated long damage is passed through MathUtil.Long2Int before being stored
			// as int progress.
			theme.ProgValue = MathUtil.Long2Int(theme.AccuDamage);
			// Only strictly higher damage counts as a record and goes to the rank.
			var newRecord = theme.BossDamage < damage;
			if (newRecord)
			{
				theme.BossDamage = damage;
				TryInsertRank(self, role, theme, damage, handler.RankDate);
			}
			if (theme.BossStep < step)
			{
				theme.BossStep = step;
			}

			// Rewards for every step from 1 to the reached step are granted on each battle. The
			// loop stops at the first step with no config, and Reward is read as (item, amount)
			// pairs.
			for (int n = 1; n <= step; n++)
			{
				var cfg = ThemeBossConfigCategory.Instance.GetConfig(id, n);
				if (cfg == null)
					break;
				var arr = cfg.Reward;
				for (int i = 0; i < arr.Length; i += 2)
				{
					role.GiveBonus(arr[i], arr[i + 1], "活动Boss");
				}
			}

			var returnData = new DData(DKey.Bonus, role.ExportBonus());
			returnData.SetLong(DKey.Seed, battleId);
			returnData.Set(DKey.ResultDb, resultDb);
			if (newRecord)
				returnData.SetBoolean("isNewRecord", newRecord);
			DA.LogThemeBoss(player.Role, handler, LogEvent.ThemeBossChallenge, new DData("damage", damage));
			return returnData;
		}

		public static async ETTask<DData> CMD_THEME_BOSS_SWEEP(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.Id);
			var handler = self.GetHandler<Theme_ThemeBoss>(id);
			if (handler == null)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			var theme = role.GetTheme<ThemeBoss>(id);
			if (theme?.IsOpening() != true)
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var err = handler.CheckChallenge(theme, true);
			if (!string.IsNullOrEmpty(err))
				return ResponseUtil.CommonError(err);
			// The anniversary game variant sweeps through its own handler, mirroring the battle
			// branch.
			if (theme is AnniversaryGame game)
			{
				var returned = await (handler as Theme_AnniversaryGame).DoSweepAsync(role, game);
				if (returned.IsSuccess())
					role.AddThemeProg(ThemeType.CollectCard, 1);
				return returned;
			}
			// A sweep replays the stored best damage and best step without a battle.
			var add = await handler.AddDamageAsync(role, theme.BossDamage);
			if (add.IsSuccess() == false)
				return add;
			theme.BattleUse++;
            theme.AccuDamage += theme.BossDamage;
            theme.ProgValue = MathUtil.Long2Int(theme.AccuDamage);
			// Rewards repeat for each step up to the best reached, stopping at the first missing
			// config.
			for (int n = 1; n <= theme.BossStep; n++)
			{
				var cfg = ThemeBossConfigCategory.Instance.GetConfig(id, n);
				if (cfg == null)
					break;
				var arr = cfg.Reward;
				for (int i = 0; i < arr.Length; i += 2)
				{
					role.GiveBonus(arr[i], arr[i + 1], "活动Boss");
				}
			}
			DA.LogThemeBoss(role, handler, LogEvent.ThemeBossSweep);
			return await ResponseUtil.SuccessTask();
		}

		public static async ETTask<DData> CMD_THEME_BOSS_RECEIVE(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.Id);
			var isFill = args.QueryBoolean("isFill");
			var theme = role.GetTheme<ThemeBoss>(id);
			if (theme == null || !theme.IsOpening())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var handler = self.GetHandler<Theme_ThemeBoss>(id);
			if (handler == null || !handler.IsOpening())
				return ResponseUtil.CommonError(ErrorCode.Activity_Expired);
			// A fill request is refused until at least one step has been received.
			if (isFill && theme.ReceiveStep == 0)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			var err = handler.ReceiveAllReward(role, theme, isFill);
			if (!string.IsNullOrEmpty(err))
				return ResponseUtil.CommonError(err);
			return await ResponseUtil.SuccessTask();
		}

		public static async ETTask<DData> CMD_THEME_BOSS_SYNC(this ThemeComponent self, Role role, DData args)
		{
			var handler = self.GetHandler<Theme_ThemeBoss>(args.QueryInt(DKey.Id));
			// The handler syncs its state to the role when present, and success is returned either
			// way.
			handler?.SyncRole(role);
			return await ResponseUtil.SuccessTask();
		}
		#endregion
	}
}
