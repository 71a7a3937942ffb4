/*
 * Handles client commands for timed theme events as extension methods on ThemeComponent, each
 * returning a DData response or a common error. Most handlers look up the role's theme with
 * GetTheme<T>, run a Check* method that returns an error key or null, and only then change theme
 * counters, costs and rewards. Battle commands come in pairs that share state: the hero battle
 * start writes the theme, chapter and drop rate into Player.Other and registers a seeded battle,
 * and jump and balance later read that state back. Likewise, the dodgeball start stores a seed and
 * unit number on the theme, which its balance must match and then clears. The ice-snow draw
 * command goes through DoIceSnowDraw, which charges the draw item, gives fixed extra items, rolls
 * weighted rewards with a counter that forces pool entry 0, and updates the ranking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ETModel;
using static ETHotfix.RoleExtension;
using static ETHotfix.ThemeExtension;

namespace ETHotfix
{
	/// <summary>
	/// 主题相关的指令处理
	/// </summary>
	public static partial class ThemeComponentSystem
	{
        /// <summary>
        /// 跨服清剿花费
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_THEME_BOSS_RELAY_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var player = role.Player;
			var battleType = BattleType.BossRelay;

			// The client's reported win flag is not trusted by itself; it must agree with the
			// "iswin" field of the server-side battle record checked below.
			var isWin = args.QueryBoolean(DKey.IsWin, false);
			var theme = GetTheme<BossRelayBattle>(role, args.QueryInt(DKey.Theme));
			var err = CheckBossRelayBattle(self, role, theme);
			if (err != null)
			{
				// 应该只有没设置战队的情况会到客户端
				return player.CommonError(battleType, err);
			}

			err = CheckJoinTime(self, theme.ID);
			if (err != null)
			{
				return player.CommonError(battleType, err);
			}

			// The rank handler supplies the current Stage, which picks the boss, and the RankDate
			// under which a new best damage is ranked.
			var handler = GetRankHandler(self, theme.ID);

			var isJump = args.QueryBoolean(DKey.IsJump, false);
			// A jump settlement reuses the battle record already stored on the player; a normal
			// settlement, or a jump with no stored record, queries the battle below.
			var dbBattle = isJump ? player.GetBattleDb(battleType) : null;
			if (dbBattle == null)
			{
				// Item1 of the stage tuple is written as the boss and Item2 as the level, so the
				// battle query runs against the boss for the handler's current stage.
				var data = theme.GetBossRiseBattleData(handler.Stage);
				args.SetInt(DKey.Level, data.Item2);
				args.SetInt(DKey.Boss, data.Item1);

				dbBattle = await BattleHelper.QueryBattleAuto(battleType, player, args);
				// A null result falls through to the mismatch check; a non-null result that did
				// not succeed is passed back as the error itself.
				if (dbBattle != null && !dbBattle.IsSuccess()) return player.CommonError(battleType, dbBattle);
			}

			// Both a missing record and a win flag that differs from the record end the settlement
			// here, before any state is changed.
			if (dbBattle == null || dbBattle.QueryBoolean("iswin", false) != isWin)
			{
				// 战斗数据对不上（除了login的时候，正常情况下是不会出现的）
				return player.CommonError(battleType, "Battle_NotMatch");
			}

			// The battle is removed only after validation, so a rejected settlement leaves it
			// registered on the player.
			player.RemoveBattle(battleType);

			// Counts each accepted settlement, whether won or lost.
			++theme.JoinTimes;

			var damage = dbBattle.QueryLong("checkDamage", 0);
			// LongProgValue2 holds the best damage so far, and the rank is only written when it
			// improves: with a best of 500, a damage of 800 stores 800 and ranks it, while 300
			// changes neither.
			if (damage > theme.LongProgValue2)
			{
				theme.LongProgValue2 = damage;
				await TryInsertRankAsync(self, role, theme, damage, handler.RankDate);
			}

			// 只更新最新伤害（只用于客户端排序）
			theme.ProgValue = damage >= int.MaxValue ? int.MaxValue : (int)damage;

			return ResponseUtil.Success;
		}

		/// <summary>
		/// 冰雪英雄 - 开始战斗
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_THEME_HERO_BATTLE(this ThemeComponent self, Role role, DData args)
		{
			var theme = GetTheme<ThemeHeroPlay>(role, args.QueryInt(DKey.Id));
			var no = args.QueryInt(DKey.No);
			var err = CheckHeroBattle(self, role, theme, no);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			// The drop chance is taken at battle start and stored, so the balance uses this stored
			// value rather than recomputing it.
			var dropProp = GetDropItemProp(theme);
			// These three Player.Other keys are read back by CMD_THEME_HERO_BALANCE to confirm
			// that the finished battle is the one started here.
			role.Player.Other.SetInt("ThemeHeroPlay", theme.ID);
			role.Player.Other.SetInt("ThemeHeroChapterConfig", no);
			role.Player.Other.SetInt("ThemeHeroDropConfig", dropProp);
			// The generated id becomes the battle seed; the client must send it back to
			// CMD_THEME_HERO_JUMP, which compares it with the registered seed.
			var seed = IdGenerater.GenerateId();
			var tc = theme.GetConfig();
			var oc = tc.GetCategory2<ThemeChapterConfigCategory>();
			var chapter = oc.GetConfig(no);
			// A chapter with a positive PvpId is registered as a ThemeHeroPVP battle, and jump and
			// balance repeat this same test to find the battle type.
			if (chapter != null && chapter.PvpId > 0)
			{
				role.Player.AddBattle(BattleType.ThemeHeroPVP, seed, ETModel.TeamType.ThemeUnit);
			}
			else
			{
				role.Player.AddBattle(BattleType.ThemeHero, seed, ETModel.TeamType.ThemeUnit);
			}
			return new DData(DKey.Seed, seed);
		}

		/// <summary>
		/// 冰雪英雄 - 开始战斗
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_THEME_HERO_JUMP(this ThemeComponent self, Role role, DData args)
		{
			// Jumping needs the ThemeHeroPreview unlock on top of the checks shared with the
			// normal battle start.
			if (!role.IsUnlock(UnlockType.ThemeHeroPreview))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			var theme = GetTheme<ThemeHeroPlay>(role, args.QueryInt(DKey.Id));
			var no = args.QueryInt(DKey.No);
			var err = CheckHeroBattle(self, role, theme, no);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			var tc = theme.GetConfig();
			var oc = tc.GetCategory2<ThemeChapterConfigCategory>();
			var chapter = oc.GetConfig(no);
			var type = BattleType.ThemeHero;
			if (chapter != null && chapter.PvpId > 0)
			{
				type = BattleType.ThemeHeroPVP;
			}
			var player = role.Player;
			var seed = args.QueryLong(DKey.Seed);
			// The seed must equal the one CMD_THEME_HERO_BATTLE registered for this battle type,
			// so a jump without a matching start is rejected.
			if (seed != player.GetBattleSeed(type))
			{
				return ResponseUtil.CommonError("Battle_NotMatch");	// 战斗数据对不上
			}
			var response = new DData();
			// StartJumpBattle fills the response; a non-null return is an error DData and goes
			// back to the client unchanged.
			var err2 = await BattleHelper.StartJumpBattle(type, player, args, response);
			if (err2 != null)
			{
				return err2;
			}
			return response;
		}

		/// <summary>
		/// 冰雪英雄 - 结束英雄战斗
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_THEME_HERO_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var isWin = args.QueryBoolean(DKey.IsWin, false);
			// The response always echoes the win flag; on a loss, every reward step is skipped,
			// but the battle is still removed and the bonus export is still returned.
			var result = new DData(DKey.IsWin, isWin);
			var theme = GetTheme<ThemeHeroPlay>(role, args.QueryInt(DKey.Id));
			var battleType = BattleType.ThemeHero;
			var config = theme.GetConfig();
			var cc = config.GetCategory2<ThemeChapterConfigCategory>();
			var no = args.QueryInt(DKey.No);
			var chapter = cc.GetConfig(no);
			if (chapter != null && chapter.PvpId > 0)
			{
				battleType = BattleType.ThemeHeroPVP;
			}
			var player = role.Player;

			if (isWin)
			{
				// A win must be for the chapter that CMD_THEME_HERO_BATTLE stored; any other
				// chapter number is treated as a mismatched battle.
				if (no != role.Player.Other.QueryInt("ThemeHeroChapterConfig"))
				{
					return player.CommonError(battleType, "Battle_NotMatch");	// 战斗数据对不上
				}
				var playThemeId = role.Player.Other.QueryInt("ThemeHeroPlay");
				if (playThemeId <= 0)
				{
					return player.CommonError(battleType, "Battle_NotMatch");   // 战斗数据对不上
				}
				var isJump = args.QueryBoolean(DKey.IsJump, false);
				var dbBattle = isJump ? player.GetBattleDb(battleType) : null;
				if (dbBattle == null)
				{
					dbBattle = await BattleHelper.QueryBattleAuto(battleType, player, args);
					if (dbBattle != null && !dbBattle.IsSuccess()) return player.CommonError(battleType, dbBattle);
				}
				// Here only a record whose "iswin" differs is rejected; when no record is found at
				// all, settlement goes on.
				if (dbBattle != null && dbBattle.QueryBoolean("iswin", false) != isWin)
				{
					return player.CommonError(battleType, "Battle_NotMatch");	// 战斗数据对不上
				}

				if (theme != null)
				{
					// ProgValue keeps the highest chapter number cleared: with progress 3,
					// clearing chapter 2 leaves 3, while clearing chapter 5 raises it to 5.
					if (theme.ProgValue < no)
					{
						theme.ProgValue = no;
					}
					// Each winning settlement consumes one of the theme's cost item when the theme
					// defines one.
					var item = config.GetCostItem();
					if (item > 0)
					{
						role.CostItem(item, 1, config.Name);
					}
				}
				var list = chapter.GetBonusInfos();
				// Starts at index 1 because the first bonus entry is not handed out as a clear
				// reward.
				for (int i = 1; i < list.Count; ++i)
				{
					// 第一个是坐标物品
					var tmp = list[i];
					role.GiveBonus(tmp.ClassId, tmp.Amount, config.Name);
				}
				
				var dropProp = role.Player.Other.QueryInt("ThemeHeroDropConfig");
				var num = RandomX.I.SelectTimes(GetDropItemProp(theme), 1);
				// The stored drop value works as a percentage against 0 to 99: a value of 30 gives
				// the chapter's first bonus for 30 of the 100 possible rolls.
				if (RandomX.I.Next(100) < dropProp)
				{
					var bonusInfo = chapter.GetFirstBonus();
					role.GiveBonus(bonusInfo, config.Name, 7);
				}

				// When hero groups exist for this theme, the special units of the finished chapter
				// are swapped for those of the next chapter.
				if (ThemeHeroPrepareConfigCategory.Instance.CheckGroups(theme))
				{
					var dict = ThemeHeroPrepareConfigCategory.Instance.GetGroups(theme);
					// The group dictionary is keyed by chapter number, and it is indexed directly
					// for both this chapter and the next one.
					ThemeHeroPrepareConfig finishHero = dict[chapter.No];
					var nextChapter = chapter.GetNext();
					ThemeHeroPrepareConfig nextHero = nextChapter == null ? null : dict[chapter.GetNext().No];
					// heroList starts as the next chapter's units; the loop below takes out those
					// the player keeps, so only the rest are added.
					List<int> heroList = new List<int>();
					if (nextHero != null)
					{
						foreach (var item in nextHero.Units)
						{
							heroList.Add(item);
						}
					}
					if (finishHero != null)
					{
						// Units of the finished chapter are removed unless the next chapter also
						// uses them. With finished {A,B} and next {B,C}, the A units are removed,
						// B is kept and dropped from the list, and only C is added.
						foreach (var heroNo in finishHero.Units)
						{
							List<long> existList = role.Player.GetSpecialUnitList(heroNo);
							if (existList != null)
							{
								for (int i = 0; i < existList.Count; i++)
								{
									if (!heroList.Contains(heroNo))
									{
										role.RemoveSpecialUnit(existList[i], "新英雄活动");
									}
								}
							}
							heroList.Remove(heroNo);
						}
					}
					foreach (var unitNo in heroList)
					{
						long id = 0;
						// AddSpecialUnit returns the new unit's id through the ref argument, which
						// is then used to look the unit up and set its level.
						role.AddSpecialUnit(ref id, unitNo, 1, "新英雄活动", (int)UnitEnsType.ThemeHero, 1, nextHero.Quality);
						var heroUnit = role.GetUnit(id);
						if (heroUnit != null && heroUnit.Type == (int)UnitEnsType.ThemeHero)
						{
							heroUnit.Level = nextHero.Level;
						}
					}
				}
			}

			// Runs on both a win and a loss, so a start is always settled only once by this
			// command.
			player.RemoveBattle(battleType);
			result.SetData(DKey.Bonus, role.ExportBonus());
			return result;
		}
		/// <summary>
		/// 冰雪英雄 - 快速战斗
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_THEME_HERO_QUICK_BATTLE(this ThemeComponent self, Role role, DData args)
		{
			var theme = GetTheme<ThemeHeroPlay>(role, args.QueryInt(DKey.Id));
			var no = args.QueryInt(DKey.No);
			var num = args.QueryInt(DKey.Num);
			// The quick battle passes the repeat count to its check and then applies num copies of
			// a normal clear in one step.
			var err = CheckQuickHeroBattle(self, role, theme, no, num);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			var config = theme.GetConfig();
			var item = config.GetCostItem();
			if (item > 0)
			{
				// Cost scales with the count: num copies of the cost item are charged at once.
				role.CostItem(item, num, config.Name);
			}
			var chapter = config.GetCategory2<ThemeChapterConfigCategory>().GetConfig(no);
			var list = chapter.GetBonusInfos();
			for (int i = 1; i < list.Count; ++i)
			{
				// 第一个是坐标物品
				var tmp = list[i];
				// Same skip of the first entry as a normal clear, with every amount multiplied by
				// num.
				role.GiveBonus(tmp.ClassId, tmp.Amount * num, config.Name);
			}

			// Here the drop value is turned into a fraction (value / 100f), and num is overwritten
			// with the count that SelectTimes returns over num tries; that count then multiplies
			// the first bonus amount.
			num = RandomX.I.SelectTimes(GetDropItemProp(theme) / 100f, num);
			if (num > 0)
			{
				var tmp = chapter.GetFirstBonus(); 
				role.GiveBonus(tmp.ClassId, tmp.Amount * num, config.Name, 7);
			}
			
			return ResponseUtil.Success;
		}


        /// <summary>
        /// 冰雪精英完成进度通知
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_THEME_DISPLAY_BALANCE(this ThemeComponent self, Role role, DData args)
        {
            var cond = args.QueryInt(DKey.Cond);
            // The reported condition must equal the chapter value held in Player.Other, or the
            // notice is rejected.
            if (cond != role.Player.Other.QueryInt("ThemeDisplayBaseChapterConfig"))
            {
                return ResponseUtil.CommonError("Battle_NotMatch"); // 章节ID对不上
            }
            var themeId = role.Player.Other.QueryInt("ThemeDisplay");
            if (themeId <= 0)
            {
                return ResponseUtil.CommonError("Battle_NotMatch"); // 该章节没有对应的活动完成进度
            }
            var config = ThemesConfigCategory.Instance.Get(themeId);
            var theme = GetTheme<ThemeDisplay>(role, themeId);

			// Themes that have a hero-drill mapping only validate the condition through
			// IsSkinTrialCondition and record nothing.
			var mapping = HeroDrillRules.Mapping(themeId);
			if (mapping != null)
			{
				// 皮肤推进还是旧逻辑（根据关卡）
				if (!HeroDrillRules.IsSkinTrialCondition(theme, cond))
				{
					return ResponseUtil.CommonError("Data_Error");
				}

				return ResponseUtil.Success;
			}

			// For other themes, the finish flag for this condition is set once; repeated notices
			// leave it as is, and a null theme records nothing.
			if (theme != null && !ThemeDisplay.FinishFlag.Check(theme, cond))
			{
				ThemeDisplay.FinishFlag.Set(theme, cond, true);
			}

			return ResponseUtil.Success;
        }

        /// <summary>
        /// 冰雪精英领取奖励
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_THEME_DISPLAY_REWARD(this ThemeComponent self, Role role, DData args)
        {
            var theme = GetTheme<ThemeDisplay>(role, args.QueryInt(DKey.Id));
            var no = args.QueryInt(DKey.No);
            // CheckGetDisplayReward returns an error key or null; the theme's handler then gives
            // the reward for entry no.
            var err = CheckGetDisplayReward(self, role, theme, no);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }
            var handler = self.GetHandler(theme.ID);
            if (handler == null)
                return ResponseUtil.CommonError("");
            handler.DoBonus(role, no);

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 冰雪活动 - 选择心愿单
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_WISH_SELECT(this ThemeComponent self, Role role, DData args)
        {
            var item = args.QueryInt(DKey.Item);
            var theme = RoleExtension.GetTheme<IceSnowWish>(role, args.QueryInt(DKey.Id));

            // The wish entry is looked up before the general check, so an unknown item id fails
            // with Data_Error first.
            var config = ThemeExtension.GetCategory(theme).Get(item);
            if (config == null)
            {
                // 心愿单ID不对
                return ResponseUtil.CommonError("Data_Error");
            }

            var err = CheckIceSnowWish(self, role, theme, item);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }

            // Selecting works as a toggle: an entry that is already selected is deselected with no
            // further checks.
            if (ThemeExtension.CheckBonusSelect(theme, item))
            {
                // 取消
                ThemeExtension.SetBonusSelect(theme, item, false);
            }
            else
            {
                // Locked entries of the two wish config types are never added; entries of any
                // other config type are always added.
                switch (config)
                {
                    case IceSnowWishConfig cfg:
                        if (!cfg.HasLock)
                        {
                            // 亲密度不足，不给加入
                            ThemeExtension.SetBonusSelect(theme, item, true);
                        }
                        break;
                    case HalloweenWishConfig cfg2:
                        if (!cfg2.HasLock)
                        {
                            // 亲密度不足，不给加入
                            ThemeExtension.SetBonusSelect(theme, item, true);
                        }
                        break;
                    default:
                        ThemeExtension.SetBonusSelect(theme, item, true);
                        break;
                }
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 冰雪活动 躲雷神 - 生成种子
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_DODGEBALL_START(this ThemeComponent self, Role role, DData args)
        {
            var theme = GetTheme<DodgeBall>(role, args.QueryInt(DKey.Id));
            var no = args.QueryInt(DKey.No);
            var err = CheckDodgeBallStart(self, role, theme, no);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }
            // 没通关时只生成种子发给客户端
            var isTutorial = !PlayerProfileSystem.GetTutorialFinish(role.Profile, "DodgeBall");
            // 首次只生成种子发给客户端
            if (!isTutorial)
            {
                ++theme.JoinTimes;
                ++theme.TotalTimes;
            }
            else
            {
                theme.TotalTimes = 0;
            }
            // The seed and the chosen unit number are kept on the theme so that
            // CMD_ICESNOW_DODGEBALL_BALANCE can check the seed and find the hero.
            theme.Seed = IdGenerater.GenerateId();
            theme.UnitNo = no;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 冰雪活动 躲雷神 - 结束战斗
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_DODGEBALL_BALANCE(this ThemeComponent self, Role role, DData args)
        {
            var theme = GetTheme<DodgeBall>(role, args.QueryInt(DKey.Id));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            // 种子不对
            var seed = args.QueryLong(DKey.Seed);
            // Only a positive seed equal to the one stored at start is accepted.
            if (seed <= 0 || seed != theme.Seed)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // A UnitNo outside the DodgeBallHero array falls back to index 0.
            var index = CommonConfig.DodgeBallHero.Length > theme.UnitNo ? theme.UnitNo : 0;
            var heroId = CommonConfig.DodgeBallHero[index];
            var stdData = CommonConfig.DodgeBallStdData;
            var heroData = SingleComponent<ThemeComponent>.Instance.GetDoDgeUnitData(heroId);
            if (heroData == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The seed is cleared before scoring, so a second balance with the same seed fails the
            // check above.
            theme.Seed = 0;

            // 未通关
            var isTutorial = theme.TotalTimes <= 0; 
            if (isTutorial)
            {
                return ResponseUtil.Success;
            }
            // The invincibility limit is the product of the first standard value and the hero's
            // first value.
            var heroInvincible = stdData[0] * heroData[0];//判断最大无敌时间
            var score = args.QueryInt("score");
            // The limit is truncated to int and raised by 1 for a role with HeroShopVip active.
            int heroScore = (int)heroInvincible;//判断最大英雄血量t
            var hero = RoleExtension.GetThemeByType(role, ThemeType.HeroShopVip);
            heroScore +=  hero != null && hero.IsVip ? 1 : 0;
            var totalInvincible = args.QueryFloat("totalInvincible", 0);
            // Reported invincible time may exceed the limit by up to 2 seconds: with a limit of 3,
            // up to 5.0 seconds passes.
            if (totalInvincible > heroScore * 1f + 2f)
            {
                role.LogError($"DodgeBall 总无敌时间太长，疑似作弊: {totalInvincible} 秒 积分: {score}");
                return ResponseUtil.CommonError("Data_Error");
            }
            // "nums" is read as (gift, count) pairs, and a trailing unpaired element is ignored by
            // the break below.
            var delArr = args.QueryIntArray("nums", false);
            var scoreTmp = 0;
            var heroScoreDec = 0;
            for (int i = 0; i < delArr.Length; i += 2)
            {
                if (i == delArr.Length - 1) {
                    break;
                }
                var gift = delArr[i];
                var num = delArr[i + 1];
                switch (gift)
                {
                    // Gift 1 adds to hit points lost; gifts 2 and 3 add count times their
                    // configured value to the score ceiling; any other gift type adds nothing.
                    case 1:
                        heroScoreDec += num;
                        break;
                    case 2:
                        scoreTmp += ((int)CommonConfig.DodgeBallGift1[0]) * num;
                        break;
                    case 3:
                        scoreTmp += ((int)CommonConfig.DodgeBallGift2[0]) * num;
                        break;
                }
            }

            // The reported score may not exceed the sum built from gifts, and the hit points lost
            // may not exceed the limit.
            if (scoreTmp < score || heroScoreDec > heroScore)
            {
                role.LogError($"DodgeBall 疑似作弊: 积分: {score}|{scoreTmp}  实际扣除血量: {heroScoreDec}");
                return ResponseUtil.CommonError("Data_Error");
            }
            theme.DailyScore += score;
            theme.TotalScore += score;
            if (score > theme.MaxScore)
            {
                theme.MaxScore = score;
            }

            // 只计算前999秒
            var time = args.QueryFloat("time", 0);
            // Score fills the high digits and time breaks ties in favour of faster runs, with time
            // in tenths capped at 9999: a score of 12 in 30.5 s gives 120000 + (9999 - 305) =
            // 129694.
            var rankScore = score * 10000 + (9999 - Math.Min(9999, (int)(time * 10)));
            if (rankScore > theme.MaxRankScore)
            {
                theme.MaxRankScore = rankScore;

                // Ranking is written only when the combined score beats the theme's best.
                TryInsertRank(self, role, theme, rankScore);
            }
            // Every accepted, scored run adds 1 to the GamingPartner theme progress.
            ThemeExtension.AddThemeProg(role, ETModel.ThemeType.GamingPartner, 1);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 冰雪活动 躲雷神 - 购买
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_DODGEBALL_BUY(this ThemeComponent self, Role role, DData args)
        {
            var theme = GetTheme<DodgeBall>(role, args.QueryInt(DKey.Id));
            var num = args.QueryInt(DKey.Num);

            var err = CheckDodgeBallBuy(self, role, theme, num);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }
            var config = theme.GetConfig();
            // Each purchase costs 50 diamonds, so buying 3 charges 150.
            var price = num * 50;
            role.UseDiamond(price, config.Name);
            theme.BuyTimes += num;

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 奇幻抽卡 单抽/10连抽
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_DRAW(this ThemeComponent self, Role role, DData args)
        {
            var theme = GetTheme<IceSnowDraw>(role, args.QueryInt(DKey.Id));

            var num = args.QueryInt(DKey.Num);
            // A count of zero or less is rejected before CheckIceSnowDraw runs.
            if (num <= 0) {
                return ResponseUtil.CommonError("Data_Error");
            }

            var err = CheckIceSnowDraw(self, role, theme, num);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }

            // The draw uses the pool chosen through CMD_ICESNOW_DRAW_CHANGE; a false result means
            // the draw category was missing and nothing was charged.
            var (data, ret) = self.DoIceSnowDraw(role, theme, num, theme.DrawPool);
            if (!ret)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return data;
        }

        /// <summary>
        /// 卡池切换
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_DRAW_CHANGE(this ThemeComponent self, Role role, DData args)
        {
            var theme = GetTheme<IceSnowDraw>(role, args.QueryInt(DKey.Id));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            var pool = args.QueryInt(DKey.Pool);
            var configs = theme.GetConfigs();
            // Only pools that are keys of the theme's config map can be selected; the stored
            // DrawPool is used by later draws.
            if (!configs.ContainsKey(pool))
            {
                return ResponseUtil.CommonError("Data_Error");  // 找不到对应的奇幻抽卡卡池
            }
            theme.DrawPool = pool;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 冰雪活动 房间装饰 - 刷新任务
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_HOUSE_REFRESH(this ThemeComponent self, Role role, DData args)
        {
            // 1000 =》钻石   | 1001 =》金币  | 1002 =》星钻
            var taskId = args.QueryInt(DKey.Task);
            var theme = RoleExtension.GetTheme<IceSnowHouse>(role, args.QueryInt(DKey.Id));
            // The check runs against the singleton ThemeComponent instance rather than self.
            var err = CheckIceSnowHouseTaskRefresh(SingleComponent<ThemeComponent>.Instance, role, theme, taskId);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }
            // GetRandomTask returns a pair whose two values are passed to DiamondTaskFlag.Set for
            // the refreshed task slot.
            var randomTask = ThemeExtension.GetRandomTask(theme, taskId);
            ETModel.IceSnowHouse.DiamondTaskFlag.Set(theme, randomTask.Item1, randomTask.Item2);
            // 任务进度归0
            ThemeExtension.ClearDiamondTasskProg(theme, taskId);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 冰雪活动 房间装饰 - 领取奖励
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_HOUSE_BOX(this ThemeComponent self, Role role, DData args)
        {
            var theme = RoleExtension.GetTheme<IceSnowHouse>(role, args.QueryInt(DKey.Id));
            var err = CheckIceSnowHouseReceive(SingleComponent<ThemeComponent>.Instance, role, theme);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }
            // Pays out the whole stored Diamond amount as item 1002, then counts one claim and
            // resets the amount, so the same sum is paid only once.
            role.GiveBonus(1002, theme.Diamond, ThemeExtension.GetConfig(theme).Name);
            theme.ProgValue += 1;
            theme.Diamond = 0;
            return ResponseUtil.Success;
        }

        
        /// <summary>
        /// 冰雪活动VIP 随机领取奖励
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_ICESNOW_VIP_REC(this ThemeComponent self, Role role, DData args)
        {
            var theme = RoleExtension.GetTheme<IceSnowVip>(role, args.QueryInt(DKey.Id));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            // A zero or negative pending amount has nothing to claim and is reported as empty.
            if (theme.ProgValue <= 0)
            {
                return ResponseUtil.CommonError("Theme_IceSnow_Vip_Empty");
            }
            // The reward item is the first bonus of the entry keyed 0 in the theme's category,
            // paid in an amount equal to the pending ProgValue, which is then reset.
            var config = ThemeExtension.GetConfig(theme).GetCategory2<ThemeConfigCategory>().GetConfig(0);
            role.GiveBonus(config.GetFirstBonus().ClassId, theme.ProgValue, ThemeExtension.GetConfig(theme).Name);
            theme.ProgValue = 0;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Performs num draws for an ice-snow draw theme and returns the bonus export with one
        /// RewardInfo added per draw, or (null, false) when the theme has no draw category.
        /// </summary>
        private static (DData, bool) DoIceSnowDraw(this ThemeComponent self, Role role, IceSnowDraw theme, int num, int pool = 0, int scoreValue = 1)
        {
            var config = theme.GetConfig();
            var oc = config.GetCategory3<ThemeDrawPropConfigCategory>();
            // Returns before charging, so a missing category costs the player nothing.
            if (oc == null)
            {
                return (null, false);
            }
            role.CostItem(config.GetItem(), num, config.Name);
            var items = config.GetItems();
            // Extra rewards cover only indexes present in both arrays: with 3 items and 2 extra
            // amounts, only the first 2 items can be paid.
            var extraLen = Math.Min(items.Length, CommonConfig.IceSnowDrawExtraItems.Length);
            for (int i = 0; i < extraLen; ++i)
            {
                if (CommonConfig.IceSnowDrawExtraItems[i] > 0)
                {
                    // 额外奖励
                    role.GiveBonus(items[i], CommonConfig.IceSnowDrawExtraItems[i] * num, config.Name);
                }
            }
            // The bonus export is taken before the draw loop, and each draw's RewardInfo is then
            // added to it under a fresh uid.
            var data = role.ExportBonus();
            // ProgValue and ProgValue3 rise by num, while ProgValue2 rises by num * scoreValue and
            // feeds the rank below.
            theme.ProgValue += num;            // 记录进度
            theme.ProgValue2 += num * scoreValue;
            theme.ProgValue3 += num;
            // A pool of 0 or less falls back to the theme's own ID as the pool key.
            pool = pool > 0 ? pool : theme.ID;
            var configs = oc.GetConfigs(pool);
            var weights = oc.GetWeights(pool);
            for (int i = 0; i < num; ++i)
            {
                ++theme.DrawCount;
                int index = 0;
                // DrawCount counts draws since pool entry 0 was last given; the draw that brings
                // it to 200 skips the weighted roll and gives entry 0, so after 199 draws without
                // it the next one is forced.
                if (theme.DrawCount < 200)
                {
                    index = RandomX.I.Select(weights);
                }
                // Getting entry 0, whether rolled or forced, resets the counter.
                if (index == 0)
                {
                    theme.DrawCount = 0;
                }
                var conf = configs[index];
                role.GiveBonus(conf.ItemId, conf.Num, config.Name, 1);

                // Entries marked for broadcast announce the role's name and the reward through a
                // horn message.
                if (conf.IsBroadcast)
                {
                    role.Player.Horn(HornType.IceSnowDraw, role.Name, conf.ItemId, conf.Num);
                }

                var uid = IdGenerater.GenerateId();
                var info = RewardInfo.Create(uid, conf.ItemId, conf.Num, 0).Export();
                data.Add(uid.UID(), info);
            }
            // Daily record 1022 counts every draw, so a 10-draw adds 10.
            role.AddDailyRecord(1022, num);      // 奇幻抽卡
            var stepTime = config.GetStepTime(theme);
            // The rank is updated after every call with ProgValue2 * scoreValue under the theme's
            // current step time.
            TryInsertRank(self, role, theme, theme.ProgValue2 * scoreValue, stepTime);

            return (data, true);
        }

        /// <summary>
        /// 领取跨服vip奖励
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_SPRINGOUTING_VIP_REC(this ThemeComponent self, Role role, DData args)
        {
            var theme = RoleExtension.GetTheme<SpringOutingVip>(role, args.QueryInt(DKey.Id));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            // Same claim logic as the ice-snow VIP reward, applied to the SpringOutingVip theme's
            // pending ProgValue.
            if (theme.ProgValue <= 0)
            {
                return ResponseUtil.CommonError("Theme_IceSnow_Vip_Empty");
            }
            var config = ThemeExtension.GetConfig(theme).GetCategory2<ThemeConfigCategory>().GetConfig(0);
            role.GiveBonus(config.GetFirstBonus().ClassId, theme.ProgValue, ThemeExtension.GetConfig(theme).Name);
            theme.ProgValue = 0;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 跨服抽卡 单抽/10连抽
        /// </summary>
        /// <param name="self"></param>
        /// <param name="role"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_SPRINGOUTING_DRAW(this ThemeComponent self, Role role, DData args)
        {
            var theme = GetTheme<SpringOutingDraw>(role, args.QueryInt(DKey.Id));

            var num = args.QueryInt(DKey.Num);
            // A count of zero or less is rejected before CheckSpringOutingDraw runs.
            if (num <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var err = CheckSpringOutingDraw(self, role, theme, num);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }

            // Draws from the pool stored on the theme; a false result is reported as Data_Error.
            var(data, ret) = self.DoSpringOutingDraw(role, theme, num, theme.DrawPool);
            if (!ret)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return data;
        }
    }
}
