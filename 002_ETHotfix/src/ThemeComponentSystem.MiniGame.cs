/*
 * Server side of several mini-game activities. Start commands check, count a play and hand out a
 * fresh seed. Balance commands accept a score only with the matching seed, then clear it and
 * record the score. Auto commands replay the mode's best score without a run. Buy and prop
 * commands spend diamonds and raise counters. The spring sign commands pay daily and cumulative
 * sign rewards, and the spring exchange forwards to the shared shop and buy commands.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The mini-game commands no file holds (跳跳乐、合成大西瓜、泡泡龙与美味合成的自动、新春签到、新春兑换), over the
	/// Check* of ThemeComponentSystem.7: a run starts with a seed, its balance brings the seed back with the mode's
	/// score (mode = level 1..3, the three score slots ds/ts/ms of the records), and a level's star reward is taken
	/// once its mode's best score reaches it (ThemeExtension.CheckCanBonus).
	/// Guessed, as no file shows them: a revive costs 50 diamonds (as a bought play), an auto play scores the
	/// mode's best score and needs one, and the rank score is the sum of the three best scores.
	/// </summary>
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// Diamond price of one revive in the jump game; it is charged per call and no count is
		/// kept.
		/// </summary>
		private const int MiniGameReviveCost = 50;

		/// <summary>
		/// 记入一局的分数（日、总、最高，键同 ThemeJumpMapGame/YummySynthesis 的 ds/ts/ms 三栏），并按三栏最高分之和入榜
		/// </summary>
		private static void AddMiniGameScore(ThemeComponent self, Role role, Theme theme, int level, int score)
		{
			// ds and ts grow by every run's score, while ms only rises. For example, runs of 300
			// then 200 on mode 2 give ds2 500 and ms2 300.
			theme.SetInt("ds" + level, theme.GetInt("ds" + level) + score);
			theme.SetInt("ts" + level, theme.GetInt("ts" + level) + score);
			if (score > theme.GetInt("ms" + level))
			{
				theme.SetInt("ms" + level, score);
				// The rank entry is sent only when a best score improves, as the sum of ms1 to
				// ms3; for example, 300+0+450 ranks at 750.
				TryInsertRank(self, role, theme, theme.GetInt("ms1") + theme.GetInt("ms2") + theme.GetInt("ms3"));
			}
		}

		/// <summary>
		/// Shared auto play: err comes from the game's start check, and join counts the play only
		/// once the mode has a best score to replay.
		/// </summary>
		private static DData MiniGameAuto(ThemeComponent self, Role role, Theme theme, int level, string err, Action join)
		{
			if (err != null)
				return ResponseUtil.CommonError(err);
			var score = theme.GetInt("ms" + level);
			// A mode that has never been balanced has no best score, so there is nothing to
			// replay.
			if (score <= 0)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			join();
			// The replayed best adds to the day and total slots; it cannot raise ms because it
			// equals it, so the rank is left as is.
			AddMiniGameScore(self, role, theme, level, score);
			return new DData(DKey.Score, score);
		}

		/// <summary>
		/// Guard order is activity over, then already claimed, then not reached; the flag is set
		/// before giving so the row pays once.
		/// </summary>
		private static DData MiniGameStarReward(Role role, Theme theme, bool canBonus, int levelId, IConfig level)
		{
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			if (theme.IsBonused(levelId))
				return ResponseUtil.CommonError(ErrorCode.Activity_Bonused);
			if (!canBonus)
				return ResponseUtil.CommonError(ErrorCode.Activity_NotFinish);
			theme.SetBonused(levelId);
			role.GiveBonus(level.GetBonusInfos(), theme.GetConfig().Name);
			return role.ExportBonus();
		}

		#region 跳跳乐
		public static async ETTask<DData> CMD_JUMPMAPGAME_START(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt(DKey.Id));
			var err = CheckJumpMapGameStart(self, role, theme, args.QueryInt(DKey.Level));
			if (err != null)
				return ResponseUtil.CommonError(err);
			// JoinTimes and JoinTimesAll both count the play, and the seed is what the balance
			// must send back.
			++theme.JoinTimes;
			++theme.JoinTimesAll;
			theme.Seed = IdGenerater.GenerateId();
			return new DData(DKey.Seed, theme.Seed);
		}

		public static async ETTask<DData> CMD_JUMPMAPGAME_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt(DKey.Id));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var seed = args.QueryLong(DKey.Seed);
			var level = args.QueryInt(DKey.Level);
			var score = args.QueryInt(DKey.Score);
			// Here the level comes from the request, limited to the three modes, and the seed must
			// be the nonzero one issued by start.
			if (seed <= 0 || seed != theme.Seed || level < 1 || level > 3 || score < 0)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			// Clearing the seed ends the run, so a second balance with the same seed is refused.
			theme.Seed = 0;
			AddMiniGameScore(self, role, theme, level, score);
			return new DData(DKey.Score, score);
		}

		public static async ETTask<DData> CMD_JUMPMAPGAME_STAR_REWARD(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt(DKey.Id));
			var levelId = args.QueryInt(DKey.Level);
			// The level id both selects the config row and is the flag key that IsBonused and
			// SetBonused use.
			var level = JumpMapGameLevelConfigCategory.Instance.Get(levelId);
			if (level == null)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			return MiniGameStarReward(role, theme, ThemeExtension.CheckCanBonus(theme, levelId), levelId, level);
		}

		public static async ETTask<DData> CMD_JUMPMAPGAME_BUY(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt(DKey.Id));
			var num = args.QueryInt(DKey.Num);
			var err = CheckJumpMapGameBuy(self, role, theme, num);
			if (err != null)
				return ResponseUtil.CommonError(err);
			// Each bought play costs 50 diamonds; for example, num 3 spends 150 and adds 3 to
			// BuyTimes.
			role.UseDiamond(num * 50, theme.GetConfig().Name);
			theme.BuyTimes += num;
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 复活：本局（种子相同）继续
		/// </summary>
		public static async ETTask<DData> CMD_JUMPMAPGAME_REVIVE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt(DKey.Id));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var seed = args.QueryLong(DKey.Seed);
			// A revive only continues the current run, so the seed must still be live, and the
			// seed is not changed.
			if (seed <= 0 || seed != theme.Seed)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			if (!role.CheckDiamond(MiniGameReviveCost))
				return ResponseUtil.CommonError(ErrorCode.NotEnough_Diamond);
			role.UseDiamond(MiniGameReviveCost, theme.GetConfig().Name);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_JUMPMAPGAME_AUTO(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt(DKey.Id));
			var level = args.QueryInt(DKey.Level);
			return MiniGameAuto(self, role, theme, level, CheckJumpMapGameStart(self, role, theme, level), () =>
			{
				++theme.JoinTimes;
				++theme.JoinTimesAll;
			});
		}
		#endregion

		#region 合成大西瓜
		public static async ETTask<DData> CMD_MERGEBIGWATERMELON_START(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeMergeBigWatermelon>(args.QueryInt(DKey.Id));
			var level = args.QueryInt(DKey.Level);
			var err = CheckMergeBigWatermelonStart(self, role, theme, level);
			if (err != null)
				return ResponseUtil.CommonError(err);
			++theme.JoinTimes;
			++theme.JoinTimesAll;
			theme.Seed = IdGenerater.GenerateId();
			// Unlike the jump game, the watermelon run remembers its level and resets the per-run
			// prop counters, so balance and the prop commands read the running run.
			theme.RunLevel = level;
			theme.RunShakePropTimes = 0;
			theme.RunBuoyancyPropTimes = 0;
			theme.RunShakePropBuyTimes = 0;
			theme.RunBuoyancyPropBuyTimes = 0;
			return new DData(DKey.Seed, theme.Seed);
		}

		public static async ETTask<DData> CMD_MERGEBIGWATERMELON_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeMergeBigWatermelon>(args.QueryInt(DKey.Id));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var seed = args.QueryLong(DKey.Seed);
			var score = args.QueryInt(DKey.Score);
			// The level is taken from RunLevel, not from the request, so the score goes to the
			// mode that was started.
			if (seed <= 0 || seed != theme.Seed || theme.RunLevel <= 0 || score < 0)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			var level = theme.RunLevel;
			theme.Seed = 0;
			// RunLevel is cleared along with the seed, so a later balance fails the RunLevel test.
			theme.RunLevel = 0;
			AddMiniGameScore(self, role, theme, level, score);
			return new DData(DKey.Score, score);
		}

		public static async ETTask<DData> CMD_MERGEBIGWATERMELON_STAR_REWARD(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeMergeBigWatermelon>(args.QueryInt(DKey.Id));
			var levelId = args.QueryInt(DKey.Level);
			var level = MergeBigWatermelonLevelConfigCategory.Instance.Get(levelId);
			if (level == null)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			return MiniGameStarReward(role, theme, ThemeExtension.CheckCanBonus(theme, levelId), levelId, level);
		}

		public static async ETTask<DData> CMD_MERGEBIGWATERMELON_BUY(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeMergeBigWatermelon>(args.QueryInt(DKey.Id));
			var num = args.QueryInt(DKey.Num);
			var err = CheckMergeBigWatermelonBuy(self, role, theme, num);
			if (err != null)
				return ResponseUtil.CommonError(err);
			role.UseDiamond(num * 50, theme.GetConfig().Name);
			theme.BuyTimes += num;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_MERGEBIGWATERMELON_PROP_BUY(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeMergeBigWatermelon>(args.QueryInt(DKey.Id));
			var propType = args.QueryInt("type");
			var err = CheckMergeBigWatermelonPropBuy(self, role, theme, propType, args.QueryLong(DKey.Seed));
			if (err != null)
				return ResponseUtil.CommonError(err);
			// A bought prop counts both as bought and as held; for example, buying a shake prop
			// with none held gives buy times 1 and held 1.
			role.UseDiamond(GetMergeBigWatermelonPropCost(), theme.GetConfig().Name);
			SetMergeBigWatermelonPropBuyTimes(theme, propType, GetMergeBigWatermelonPropBuyTimes(theme, propType) + 1);
			SetMergeBigWatermelonPropTimes(theme, propType, GetMergeBigWatermelonPropTimes(theme, propType) + 1);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_MERGEBIGWATERMELON_PROP_USE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeMergeBigWatermelon>(args.QueryInt(DKey.Id));
			var propType = args.QueryInt("type");
			var err = CheckMergeBigWatermelonPropUse(self, role, theme, propType, args.QueryLong(DKey.Seed));
			if (err != null)
				return ResponseUtil.CommonError(err);
			// Using a prop only lowers the held count, and the bought count for the run stays.
			SetMergeBigWatermelonPropTimes(theme, propType, GetMergeBigWatermelonPropTimes(theme, propType) - 1);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_MERGEBIGWATERMELON_AUTO(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeMergeBigWatermelon>(args.QueryInt(DKey.Id));
			var level = args.QueryInt(DKey.Level);
			return MiniGameAuto(self, role, theme, level, CheckMergeBigWatermelonStart(self, role, theme, level), () =>
			{
				++theme.JoinTimes;
				++theme.JoinTimesAll;
			});
		}
		#endregion

		#region 泡泡龙、美味合成 自动
		/// <summary>
		/// Bubble dragon and yummy synthesis auto plays reuse the same helper with their own start
		/// checks.
		/// </summary>
		public static async ETTask<DData> CMD_HALLOWEEN_BUBBLE_AUTO(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<BubbleDragon>(args.QueryInt(DKey.Id));
			var level = args.QueryInt(DKey.Level);
			return MiniGameAuto(self, role, theme, level, CheckBubbleDragonStart(self, role, theme, level), () =>
			{
				++theme.JoinTimes;
				++theme.JoinTimesAll;
			});
		}

		public static async ETTask<DData> CMD_YUMMY_SYNTHESIS_AUTO(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<YummySynthesis>(args.QueryInt(DKey.Id));
			var level = args.QueryInt(DKey.Level);
			return MiniGameAuto(self, role, theme, level, CheckYummySynthesisStart(self, role, theme, level), () =>
			{
				++theme.JoinTimes;
				++theme.JoinTimesAll;
			});
		}
		#endregion

		#region 新春签到、新春兑换
		/// <summary>
		/// 第 no 天的签到奖励：当天已签到（进入游戏时 OnSign），或用一次补签（Retroactive）补上已过去的一天
		/// </summary>
		public static async ETTask<DData> CMD_NEWSPRINGSIGN_DAILY(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeNewSpringSign>(args.QueryInt(DKey.Id));
			// Both sign commands require IsOpening rather than only an unexpired theme.
			if (theme == null || !theme.IsOpening())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			var no = args.QueryInt(DKey.No);
			var config = theme.GetConfig(no);
			if (config == null)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			if (theme.IsBonused(no))
				return ResponseUtil.CommonError(ErrorCode.Activity_Bonused);
			// Day no is 1-based while the daily sign flags are 0-based, hence no - 1.
			if (!theme.CheckDailyReward(no - 1))
			{
				// Whole days since the theme's start day. For example, a theme that started two
				// game days ago gives today 2, so only days 1 and 2 can be made up.
				var today = (DateMgr.Game.GetDayStartTime() - DateMgr.Game.GetDayStartTime(theme.StartTime)) / 86400;
				if (no - 1 >= today || theme.Retroactive <= 0)
					return ResponseUtil.CommonError(ErrorCode.Activity_NotFinish);
				// Making up a day spends one Retroactive and marks that day signed before the
				// reward is given.
				--theme.Retroactive;
				ThemeNewSpringSign.DailyValue.Set(theme, no - 1, true);
			}
			theme.SetBonused(no);
			role.GiveBonus(config.GetBonusInfos(), theme.GetConfig().Name);
			return role.ExportBonus();
		}

		/// <summary>
		/// 累计签到奖励：第二张表（Config2）中条件天数 Cond 的一行
		/// </summary>
		public static async ETTask<DData> CMD_NEWSPRINGSIGN_STEP(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeNewSpringSign>(args.QueryInt(DKey.Id));
			if (theme == null || !theme.IsOpening())
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			// The step rows live in the theme config's second category and are looked up by the
			// requested No, but the flag key is the row's Cond, not its No.
			var config = theme.GetConfig().GetCategory2<ThemeConfigCategory>()?.GetConfig(args.QueryInt(DKey.No));
			if (config == null)
				return ResponseUtil.CommonError(ErrorCode.Data_Error);
			if (ThemeNewSpringSign.StepValue.Check(theme, config.Cond))
				return ResponseUtil.CommonError(ErrorCode.Activity_Bonused);
			// The StepValue flag is checked before reachability, so a claimed row answers already
			// claimed.
			if (!theme.CheckStepReward(config.Cond))
				return ResponseUtil.CommonError(ErrorCode.Activity_NotFinish);
			ThemeNewSpringSign.StepValue.Set(theme, config.Cond, true);
			role.GiveBonus(config.GetBonusInfos(), theme.GetConfig().Name);
			return role.ExportBonus();
		}

		/// <summary>
		/// 新春兑换：道具兑换（同 CMD_THEME_SHOP）
		/// </summary>
		public static ETTask<DData> CMD_SPRING_EXCHANGE(this ThemeComponent self, Role role, DData args)
		{
			// Forwards the request unchanged, so the exchange uses the shared shop check and the
			// handler's DoShop.
			return self.CMD_THEME_SHOP(role, args);
		}

		/// <summary>
		/// 新春兑换：钻石购买（同 CMD_THEME_BUY）
		/// </summary>
		public static ETTask<DData> CMD_SPRING_EXCHANGE_BUY(this ThemeComponent self, Role role, DData args)
		{
			return self.CMD_THEME_BUY(role, args);
		}
		#endregion
	}
}
