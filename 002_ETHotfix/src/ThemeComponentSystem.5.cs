/*
 * Server-side request handlers for several activity themes: puzzle flipping, wish drawing, rush
 * betting, theme rush, the ranked rally match, the prize wheel and a timed quiz. Most handlers
 * read the theme id and parameters from the request, fetch the role's theme state, and run a
 * matching Check helper that returns an error code or null. Only after that check do they spend
 * items or diamonds, grant rewards and update counters, usually answering with role.ExportBonus().
 * Rally match handlers forward to the zone server with numeric message codes when the theme is a
 * cross match, and otherwise use the local Theme_RallySingleMatch handler through the RallyMatch
 * region methods. CMD_RALLY_MATCH_OPPONENT must run before CMD_RALLY_MATCH_CHALLENGE, because it
 * stores the battle and opponent that the challenge reads and then removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// Flips one cell of a 25-cell puzzle board for a cost of 100 theme items, then calls
		/// FlipRandom on the row, column and both diagonals through that cell. A completed board
		/// grants one extra bonus.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_PUZZLE(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");

			// 拼图翻牌
			RallyPuzzle theme = role.GetTheme<RallyPuzzle>(themeId);
			// Validation happens before any cost, so a rejected request changes nothing.
			string errCode = CheckRallyPuzzle(self, role, theme);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			var conf = theme.GetConfig();
			role.CostItem(conf.GetItem(), 100, conf.Name);
			IThemeHandler handler = self.GetHandler(theme.ID);
			DData rsp = new DData();
			int total = 25;
			// skip is drawn from [0, number of cells not yet bonused), so the chosen cell is
			// spread over the remaining cells instead of always being the first free one.
			int skip = RandomX.I.Next(total - Theme.BonusFlag.TotalTrue(theme, total));
			// The loop starts from this cell and counts forward over cells that are not bonused,
			// stopping on the skip-th one. Example: start 3, cell 4 bonused, skip 2 → m=4 is
			// passed over, m=5 gives no=5 and skip=1, m=6 gives no=6 and skip=0, and the loop
			// ends.
			int no = theme.FirstUnBonus(total);
			if (skip > 0)
			{
				for (int m = no + 1; m <= total; m++)
				{
					if (!theme.IsBonused(m))
					{
						no = m;
						if (--skip <= 0)
						{
							break;
						}
					}
				}
			}
			rsp.Set("no", no);
			handler.DoBonus(role, no);

			// 随机翻牌
			FlipRandom(role, theme, handler, CommonConfig.RallyPuzzleRule.GetRow(no));
			FlipRandom(role, theme, handler, CommonConfig.RallyPuzzleRule.GetColumn(no));
			FlipRandom(role, theme, handler, CommonConfig.RallyPuzzleRule.GetDiagonal(no));
			FlipRandom(role, theme, handler, CommonConfig.RallyPuzzleRule.GetDiagonalX(no));
			// Checked after the line flips, so cells flipped by FlipRandom also count towards
			// completing the board.
			if (theme.TotalBonused(total) >= total)
			{
				handler.DoBonus(role, theme.GetMaxNo());
			}
			rsp.Set("bonus", role.ExportBonus());

			return rsp;
		}

		/// <summary>
		/// Records which entry the role favours in the wish draw. The value goes into ProgValue3,
		/// and CMD_RALLY_DRAW reads it back to choose which rank entry receives its score.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_DRAW_SET_FAVOR(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int no = args.QueryInt("no");

			RallyDraw theme = role.GetTheme<RallyDraw>(themeId);
			string errCode = CheckRallyDrawFavor(self, role, theme, no);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			theme.ProgValue3 = no;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_RALLY_DRAW(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int num = args.QueryInt("num");

			// 许愿抽卡
			RallyDraw theme = role.GetTheme<RallyDraw>(themeId);
			string errCode = CheckRallyDraw(self, role, theme, num);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			// A false result from DoDraw is reported as Data_Error. In that case no rank score is
			// added.
			bool ret = await DoDraw(self, role, theme, num, CommonConfig.RallyDrawExtraItems, 0, 1, false);
			if (!ret)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// 抽卡积分
			int no = theme.ProgValue3;
			// Each draw adds 10 rank points, so num=10 adds 100, credited to the entry built from
			// the favour stored in ProgValue3.
			TryIncrementRankScore(self, RankType.ActivityWillDrawScore, theme.ID, RankConfig.ToRankGuid(no, 1000), num * 10, theme.StartTime);

			return role.ExportBonus();
		}

		/// <summary>
		/// Places or withdraws a bet for one round. A request for a round that already has a bet
		/// cancels that bet and refunds a coin.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_RUSH_BET(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");

			RallyRush theme = role.GetTheme<RallyRush>(themeId);
			Theme_RallyRush handler = self.GetHandler<Theme_RallyRush>(themeId);
			// Betting requires a running timer on the handler, which CheckRallyRushBet also
			// receives for its own checks.
			if (handler == null || handler.Timer == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			int no = args.QueryInt("no");
			int round = args.QueryInt("round");

			string errCode = CheckRallyRushBet(self, role, theme, handler.Timer, round, no);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}

			int betting = theme.GetBetting(round);
			if (betting == 0)
			{
				theme.DailyTimes ++;
				theme.SetBetting(round, no);
				// A bet spends an ordinary BetCoin first and falls back to SeniorBetCoin only when
				// none are left.
				if (theme.BetCoin > 0)
				{
					theme.BetCoin --;
				}
				else if (theme.SeniorBetCoin > 0)
				{
					theme.SeniorBetCoin --;
				}
			}
			else
			{
				// The cancel path stores 0 as the bet. The same 0 is passed to module.SetBetting
				// below, so the module sees the cancellation too.
				no = 0;
				theme.DailyTimes --;
				theme.SetBetting(round, no);
				// The refund type depends on DailyTimes after the decrement: 6 or more returns a
				// senior coin, otherwise an ordinary coin.
				if (theme.DailyTimes >= 6)
				{
					theme.SeniorBetCoin ++;
				}
				else
				{
					theme.BetCoin ++;
				}
			}

			// 竞猜
			RallyRushModule module = self.GetModule<RallyRushModule>("RallyRush"); 
			module.SetBetting(role, (Theme)theme, round, no);
			return ResponseUtil.Success;
		}

		/// <summary>
		/// A positive round returns that round's match seed, and a seed of 0 or less is reported as
		/// Data_Error. Any other round value returns the full seed list for the theme.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_RUSH_SEED(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int round = args.QueryInt("round");
			RallyRushModule module = self.GetModule<RallyRushModule>("RallyRush");
			if (round > 0)
			{
				int seed = module.GetMatchSeed(themeId, round);
				if (seed <= 0)
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				return new DData("seed", seed);
			}
			return new DData("list", module.GetMatchSeed(themeId));
		}

		public static async ETTask<DData> CMD_RALLY_BUY_PUZZLE(this ThemeComponent self, Role role, DData args)
		{
			// 拼图购买
			RallyPuzzle theme = role.GetTheme<RallyPuzzle>(args.QueryInt("id"));
			int num = args.QueryInt("num");
			string errCode = CheckBuyPuzzle(self, role, theme, num);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			var config = theme.GetConfig();
			// Buys puzzle items at one diamond each: num diamonds give num theme items.
			role.UseDiamond(num, config.Name);
			role.GiveBonus(config.GetItem(), num, config.Name);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_THEME_RUSH_USE(this ThemeComponent self, Role role, DData args)
		{
			int num = args.QueryInt("num");
			// Only batches of 1 or 10 are accepted. Any other num falls through to an error with
			// an empty code.
			switch (num)
			{
				case 1:
				case 10:
				{
					int themeId = args.QueryInt("id");
					Theme theme = role.GetTheme(themeId);
					string errCode = CheckRushUse(self, role, theme, num);
					if (errCode != null)
					{
						return ResponseUtil.CommonError(errCode);
					}
					var conf = theme.GetConfig();
					var tkey = conf.Name;
					role.Cost(conf.GetItem(), num, tkey);

					// 添加进度
					theme.ProgValue += num;
					role.AddThemeProg((int)ThemeType.ThemeRush, num, 0);

					// 添加积分
					var module = self.GetModule<ThemeRushModule>("ThemeRush");
					// The rush score is 10 points per use, added next to the theme progress and
					// the role-wide ThemeRush progress, which both rise by num.
					module.AddProgress(theme, num * 10);

					// 发放奖励
					var items = CastleRushConfigCategory.Instance.GetGroup(conf.GroupId);
					// One weighted draw from the config group per use. A null selection grants
					// nothing for that use, but the loop still counts it.
					while (num > 0)
					{
						var item = RandomX.I.Select(items, v => v.Weight);
						if (item != null)
						{
							role.GiveBonus(item.GetFirstBonus(), tkey);
						}
						num--;
					}
					return new DData("bonus", role.ExportBonus());
				}
			}
			return ResponseUtil.CommonError("");
		}

		/// <summary>
		/// Returns the match's top list, either from the zone server (code 12001) or from the local
		/// handler.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_ROLES(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			RallyMatch theme = role.GetTheme<RallyMatch>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			if (theme.IsCrossMatch())
			{
				return await Api.Zone.SendZone(theme.StartTime, (ushort)12001, args);
			}
			return await self.GetRallyMatchRoles(themeId);
		}

		/// <summary>
		/// Buys weakening for one rank slot in a round, paid with diamonds or with item 1430, one
		/// item per level.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_WEAK(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int buyNum = args.QueryInt("num");
			int rank = args.QueryInt("rank");
			int round = args.QueryInt("round");
			bool needDiamond = args.QueryBoolean("diamond");
			RallyMatch theme = role.GetTheme<RallyMatch>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			if (buyNum <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			int weaken = theme.GetWeaken(round, rank);
			ThemeConfigCategory category = theme.GetConfig().GetCategory();
			ThemeConfig chaptor = category.GetConfig(round, 0);
			// The cap comes from the round's chapter config column named after the rank, for
			// example "Rank3".
			int max = chaptor.QueryInt(String.Format("Rank{0}", rank));
			if (weaken >= max)
			{
				return ResponseUtil.CommonError("Rally_Match_Weaken");
			}
			// The purchase is trimmed to the room left under the cap. Example: max 5, weaken 3,
			// request 4 → only 2 are bought.
			buyNum = Math.Min(buyNum, max - weaken);
			if (needDiamond)
			{
				int diamond = 0;
				// The diamond price escalates with the lifetime counter "wt". Starting at wt=2,
				// buying 2 costs GetWeakenCost(2)+GetWeakenCost(3), and wt becomes 4. The total is
				// checked before anything is spent or written.
				for (int i = 0; i < buyNum; i++)
				{
					int wt = theme.GetInt("wt", 0) + i;
					diamond += theme.GetWeakenCost(wt);
				}
				if (!role.CheckDiamond(diamond))
				{
					return ResponseUtil.CommonError("NotEnough_Diamond");
				}
				int wt2 = theme.GetInt("wt", 0);
				theme.SetInt("wt", wt2 + buyNum);
				role.UseDiamond(diamond, theme.GetConfig().Name);
			}
			else
			{
				if (!role.Player.Role.CheckCost(1430, buyNum))
				{
					return ResponseUtil.CommonError("NotEnough_Item");
				}
				role.CostItem(1430, buyNum, theme.GetConfig().Name);
			}
			theme.AddWeaken(round, rank, buyNum);
			return await ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// Picks the opponent for a chapter and registers a pending battle for it.
		/// CMD_RALLY_MATCH_CHALLENGE later reads that battle.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_OPPONENT(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			RallyMatch theme = role.GetTheme<RallyMatch>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Expired");
			}
			int round = args.QueryInt("round");
			int no = args.QueryInt("no");
			RallyMatchChapterConfig config = RallyMatchChapterConfigCategory.Instance.GetConfig(no, round) as RallyMatchChapterConfig;
			// Chapters with no star value cost diamonds per challenge. Here the balance is only
			// checked; the diamonds are spent at the end of CMD_RALLY_MATCH_CHALLENGE.
			if (config.Star <= 0 && !role.CheckDiamond(theme.GetChallengeCost()))
			{
				return ResponseUtil.CommonError("NotEnough_Diamond");
			}
			DData data;
			if (theme.IsCrossMatch())
			{
				data = await Api.Zone.SendZone(theme.StartTime, (ushort)12002, args);
			}
			else
			{
				data = await self.RallyMatchRoleTeam(theme.ID, args.QueryInt("rank"));
			}
			if (ErrType.IsSuccess(data))
			{
				// The new id becomes the battle seed. It is stored with the opponent data and also
				// returned to the client.
				long seed = IdGenerater.GenerateId();
				DData opponent = data.QueryData("opponent");
				role.Player.AddBattle(BattleType.RallyMatch, seed, opponent);
				data.Add("seed", seed);
			}
			return data;
		}

		/// <summary>
		/// Resolves a rally match battle against the opponent stored by CMD_RALLY_MATCH_OPPONENT.
		/// It then settles ranking and counters and clears the stored battle.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_CHALLENGE(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			RallyMatch theme = role.GetTheme<RallyMatch>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			int round = args.QueryInt("round");
			int rank = args.QueryInt("rank");
			int no = args.QueryInt("no");
			RallyMatchChapterConfig config = RallyMatchChapterConfigCategory.Instance.GetConfig(no, round) as RallyMatchChapterConfig;
			if (config.Star <= 0 && !role.CheckDiamond(theme.GetChallengeCost()))
			{
				return ResponseUtil.CommonError("NotEnough_Diamond");
			}
			BattleType fType = BattleType.RallyMatch;
			Player player = role.Player;
			DData playerTeamDb = player.GetTeamDb(TeamType.PVE);
			DData enemyTeamDb = player.GetBattleEnemy(fType);
			args.Set("team", playerTeamDb);
			// Bought weakening applies only in star chapters. Ranked seat chapters (Star <= 0)
			// always fight with weaken 0.
			args.Set("weaken", (config.Star > 0) ? theme.GetWeaken(round, rank) : 0);

			DData temp = await BattleHelper.QueryBattle(fType, player, args, BattleCheckKind.Battle);
			// A failed battle query returns at this point, before RemoveBattle, so the stored
			// battle stays registered.
			if (!ErrType.IsSuccess(temp))
			{
				return temp;
			}
			DData b = temp.QueryData("resultDb");
			DData logDb = temp.QueryData("logDb");
			// If the battle log has no stats, the stats sent in the request are used.
			if (logDb.QueryData("stat") == null)
			{
				logDb.SetData("stat", args.QueryData("stat"));
			}
			bool isWin = logDb.QueryBoolean("iswin");
			long opponent = enemyTeamDb.QueryLong("ActorId");
			BattleResult result = await BattleResult.GetRallyMatchBattleResult(player.Guid, RadixHelper.UID(opponent), round, no, isWin);
			logDb.Set("RallyMatch", result);

			DData response = await BalanceBattle(role, isWin, theme, round, no, rank, logDb);
			response.Set("logDb", temp);
			response.Set("id", themeId);
			if (isWin && Define.CheckTeam)
			{
				response.Set("team", playerTeamDb);
				response.Set("sver", BattleMgr.FVersion);
			}
			// ProgValue and ProgValue2 count every challenge, and ProgValue3 counts only wins.
			theme.ProgValue++;
			theme.ProgValue2++;
			if (isWin)
			{
				theme.ProgValue3++;
			}
			// Diamonds are spent and JoinTimes counted only after the battle has been resolved,
			// matching the earlier balance check.
			if (config.Star <= 0)
			{
				role.UseDiamond(theme.GetChallengeCost(), theme.GetConfig().Name);
				theme.JoinTimes++;
			}
			player.RemoveBattle(fType);
			return response;
		}

		/// <summary>
		/// Applies a battle outcome. In star chapters, a win records the chapter's star value for
		/// the round and rank. In seat chapters, a win records 5 and takes over the defeated
		/// opponent's rank, through the zone server (code 12003) or locally.
		/// </summary>
		private static async ETTask<DData> BalanceBattle(Role role, bool isWin, RallyMatch theme, int round, int no, int rank, DData logDb)
		{
			RallyMatchChapterConfigCategory category = theme.GetConfig().GetCategory2<RallyMatchChapterConfigCategory>();
			var temp2 = category.GetConfigs(round);
			// An unknown chapter number yields Data_Error. The caller still adds logDb and id to
			// whatever this method returns.
			if (!temp2.TryGetValue(no, out var temp3))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			var temp4 = temp3 as RallyMatchChapterConfig;
			if (temp4.Star > 0)
			{
				if (isWin)
				{
					theme.SetArena(round, rank, temp4.Star);
				}
			}
			else
			{
				Player player = role.Player;
				DData enemyTeamDb = player.GetBattleEnemy(BattleType.RallyMatch);
				long opponent = enemyTeamDb.QueryLong("ActorId");
				if (isWin)
				{
					theme.SetArena(round, rank, 5);
					DData args = new DData();
					args.Set("rank", rank);
					args.Set("id", theme.ID);
					args.Set("guid", role.Guid);
					args.Set("opponent", opponent);
					DData args2 = null;
					if (theme.IsCrossMatch())
					{
						args2 = await Api.Zone.SendZone(theme.StartTime, (ushort)12003, args);
					}
					else
					{
						args2 = await SingleComponent<ThemeComponent>.Instance.RallyMatchReplacePlayer(args);
					}
					// A failed replacement returns that error response in place of the result
					// summary. By then SetArena has already been recorded.
					if (!ErrType.IsSuccess(args2))
					{
						return args2;
					}
				}
			}
			return new DData
			{
				{ "isWin", isWin },
				{ "round", round },
				{ "rank", rank },
				{ "no", no }
			};
		}

		/// <summary>
		/// Claims every star box of the round whose star threshold the role has reached. Boxes are
		/// marked bonused by config id, so repeating the call grants nothing new and still returns
		/// success.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_STARBOX(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int no = args.QueryInt("no");
			int round = args.QueryInt("round");
			RallyMatch theme = role.GetTheme<RallyMatch>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			int starNum = theme.GetMatchRoundStar(round);
			RallyMatchBoxConfigCategory category = theme.GetConfig().GetCategory3<RallyMatchBoxConfigCategory>();
			var configs = category.GetConfigs(round);
			foreach (var item in configs)
			{
				var config = item.Value as RallyMatchBoxConfig;
				if (starNum >= config.Star && !theme.IsBonused(item.Value.Id))
				{
					var bonusInfos = item.Value.GetBonusInfos();
					role.GiveBonus(bonusInfos, theme.GetConfig().Name);
					theme.SetBonused(item.Value.Id, true);
				}
			}
			return await ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// Returns the role's own rank. The cross-match path adds the guid to the request, because
		/// the zone server cannot get it from the session.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_SELFRANK(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			RallyMatch theme = role.GetTheme<RallyMatch>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			if (theme.IsCrossMatch())
			{
				args.Add("guid", role.Guid);
				return await Api.Zone.SendZone(theme.StartTime, (ushort)12004, args);
			}
			return await self.GetRallyMatchPlayerRank(themeId, role.Guid);
		}

		public static async ETTask<DData> CMD_RALLY_MATCH_MODEL(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			RallyMatch theme = role.GetTheme<RallyMatch>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			if (theme.IsCrossMatch())
			{
				return await Api.Zone.SendZone(theme.StartTime, (ushort)12005, args);
			}
			return await self.GetRallyMatchModel(themeId);
		}

		#region RallyMatch

		/// <summary>
		/// A null top list from the handler is treated as the match not being open.
		/// </summary>
		public static async ETTask<DData> GetRallyMatchRoles(this ThemeComponent self, int themeId)
		{
			Theme_RallySingleMatch handler = self.GetHandler<Theme_RallySingleMatch>(themeId);
			List<RoleFigureInfo> topList = await handler.GetTopListAsync();
			if (topList == null)
			{
				return ResponseUtil.CommonError("Activity_NoOpen");
			}
			return new DData("list", topList);
		}

		public static async ETTask<DData> RallyMatchRoleTeam(this ThemeComponent self, int themeId, int rank)
		{
			Theme_RallySingleMatch handler = self.GetHandler<Theme_RallySingleMatch>(themeId);
			return await handler.GetTeamAsync(rank);
		}

		/// <summary>
		/// Moves the winner into the defeated opponent's rank. The opponent arrives as a numeric id
		/// and is converted to a UID string first. After success, the method looks up both names
		/// and broadcasts a replacement announcement.
		/// </summary>
		public static async ETTask<DData> RallyMatchReplacePlayer(this ThemeComponent self, DData args)
		{
			string guid = args.QueryString("guid", null);
			int rank = args.QueryInt("rank");
			string opponent = RadixHelper.UID(args.QueryLong("opponent"));
			Theme_RallySingleMatch handler = self.GetHandler<Theme_RallySingleMatch>(args.QueryInt("id"));
			string errCode = handler.DefeatOpponent(guid, rank, opponent);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			string playerName = await Api.Figure.GetNameAsync(guid);
			string opponentName = await Api.Figure.GetNameAsync(opponent);
			Api.Horn.SendDist(HornType.RallyMatchReplace, new object[]
			{
				rank,
				playerName,
				opponentName
			});
			return await ResponseUtil.SuccessTask();
		}

		public static async ETTask<DData> GetRallyMatchPlayerRank(this ThemeComponent self, int themeId, string guid)
		{
			Theme_RallySingleMatch handler = self.GetHandler<Theme_RallySingleMatch>(themeId);
			int rank = await handler.QueryRankAsync(guid);
			return new DData("rank", rank);
		}

		public static async ETTask<DData> GetRallyMatchModel(this ThemeComponent self, int themeId)
		{
			Theme_RallySingleMatch handler = self.GetHandler<Theme_RallySingleMatch>(themeId);
			RoleFigureInfo bestRoleInfo = await handler.GetTopModelAsync();
			return new DData("role", bestRoleInfo);
		}
		#endregion

		#region ThemeWheel
		/// <summary>
		/// Stores the chosen big reward after CheckThemeWheelSelectBigReward accepts it.
		/// DoThemeWheelDraw later reads it back through GetSelectedRewardConfig.
		/// </summary>
		public static async ETTask<DData> CMD_THEME_WHEEL_SELECT(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			ThemeWheel theme = role.GetTheme<ThemeWheel>(themeId);
			int selected_id = args.QueryInt("drawId");
			string errCode = CheckThemeWheelSelectBigReward(self, role, theme, selected_id);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			theme.SelectedRewardId = selected_id;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_THEME_WHEEL_DRAW(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			ThemeWheel theme = role.GetTheme<ThemeWheel>(themeId);
			int times = args.QueryInt("num");
			string errCode = CheckThemeWheelDraw(self, role, theme, times);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			// DoThemeWheelDraw signals every internal failure with null, and each one is reported
			// here as Data_Error.
			DData response = self.DoThemeWheelDraw(role, theme, times);
			if (response == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			return response;
		}
		#endregion

		/// <summary>
		/// Runs times wheel draws against the selected big reward. The configs and a non-empty
		/// normal reward pool are confirmed before the items are charged.
		/// </summary>
		private static DData DoThemeWheelDraw(this ThemeComponent self, Role role, ThemeWheel theme, int times)
		{
			ThemesConfig config = theme.GetConfig();
			ThemeWheelDrawConfig rewardConfig = theme.GetSelectedRewardConfig();
			ThemeConfig wheelConfig = theme.GetSelectedWheelConfig();
			ThemeWheelDrawConfigCategory category = theme.GetWheelDrawConfigCategory();
			if (rewardConfig == null || wheelConfig == null || category == null)
			{
				return null;
			}
			if (category.GetNormalRewards(rewardConfig.Group, 0).Count <= 0)
			{
				return null;
			}
			role.CostItem(config.GetItem(), times, config.Name);

			// draw
			int[] cardCfgIdGroup = new int[times];
			int[] classIdGroup = new int[times];
			for (int i = 0; i < times; i++)
			{
				// The selected reward config is fetched again on every draw instead of reusing the
				// earlier copy.
				ThemeWheelDrawConfig rewardConfig2 = theme.GetSelectedRewardConfig();
				if (rewardConfig2 == null)
				{
					return null;
				}
				int wheelType = rewardConfig2.Type;
				int remainDrawTimes = wheelConfig.Cond;
				int luck = theme.GetWheelLuck(wheelType);
				// When the previous big reward did not trigger the guarantee flag, this draw asks
				// DrawThemeWheel not to force a big reward.
				bool needBigReward = !theme.LastNotTriggeredGuarantee;
				bool doesGenerateGuarantee;
				// Luck for this wheel type is passed by reference, and DrawThemeWheel returns the
				// updated value. The limit flag comes from how often this reward has already been
				// won.
				var reward = DrawHelper.DrawThemeWheel(category, rewardConfig2, remainDrawTimes, ref luck, theme.IsBigRewardLimited(rewardConfig2.Id), out doesGenerateGuarantee, RandomX.I, needBigReward);
				if (reward == null)
				{
					return null;
				}
				role.GiveBonus(reward.ClassId, reward.Amount, config.Name);
				// The cards array holds the pool entry's id at the reward's index, or the drawn
				// reward's own id when the pool has none. The keys array holds the granted class
				// ids.
				var poolReward = category.GetPoolReward(rewardConfig2.Group, reward.Index, 0) ?? reward;
				cardCfgIdGroup[i] = poolReward.Id;
				classIdGroup[i] = reward.ClassId;

				theme.TotalDrawTimes += 1;
				// A draw counts as a big reward only when it is the selected one, with a matching
				// Index. Such a draw resets luck to 0, records the guarantee state and broadcasts
				// a zone announcement. Any other draw keeps the accumulated luck.
				if (reward.IsBigReward && reward.Index == rewardConfig2.Index)
				{
					theme.TotalBigRewardTimes += 1;
					theme.AddBigRewardTimes(rewardConfig2.Id, 1);
					theme.SetWheelLuck(wheelType, 0);
					theme.LastNotTriggeredGuarantee = !doesGenerateGuarantee;
					Api.Horn.SendZone(HornType.ThemeWheelDraw, role.Name, config.Id, reward.ClassId, reward.Amount);
				}
				else
				{
					theme.SetWheelLuck(wheelType, luck);
				}
			}

			var dResponse = new DData("bonus", role.ExportBonus());
			dResponse.Set("cards", cardCfgIdGroup);
			dResponse.Set("keys", classIdGroup);
			return dResponse;
		}

		#region ValentineQuestion
		/// <summary>
		/// Starts a quiz run. TryBalance(true) is called before GenerateAll, so any previous run is
		/// settled before the new questions are generated.
		/// </summary>
		public static async ETTask<DData> CMD_VALENTINE_QUESTION_START(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			ValentineQuestion theme = role.GetTheme<ValentineQuestion>(themeId);
			string errCode = CheckValentineQuestionStart(self, role, theme);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			theme.JoinTimes += 1;
			theme.TryBalance(true);
			theme.GenerateAll();
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_VALENTINE_QUESTION_VERIFY(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			ValentineQuestion theme = role.GetTheme<ValentineQuestion>(themeId);
			int select = args.QueryInt("p1");
			// Only the current QuestionIndex is checked and answered. The index moves forward at
			// the end of the method, so each call handles the next question.
			string errCode = CheckValentineQuestionVerify(self, role, theme, theme.QuestionIndex);
			if (errCode != null)
			{
				return ResponseUtil.CommonError(errCode);
			}
			int questionId = theme.GetQuestionValue(theme.QuestionIndex);
			ThemeQuestionPoolConfig config = ThemeQuestionPoolConfigCategory.Instance.GetConfig(theme.ID, questionId);
			theme.SetQuestionFinish(theme.QuestionIndex);
			// select refers to a shuffled option slot. The answer is right when the config id in
			// that slot matches the question's answer.
			bool result = theme.GetRandomList(select) == config.Answer;
			int rightReply = 0;
			// rightReply is the slot number (1 to 4) holding the correct answer, or 0 if no slot
			// matches.
			for (int i = 1; i <= 4; i++)
			{
				if (theme.GetRandomList(i) == config.Answer)
				{
					rightReply = i;
					break;
				}
			}
			if (result)
			{
				int now = DateMgr.Game.Now;
				// countDown is the number of seconds used out of 10. Example: 7 seconds left
				// before OverTime gives countDown 3, so a correct answer among the first 10
				// questions scores 15−3 = 12. With 10 or more seconds left, countDown clamps to 0
				// and the answer scores 15.
				int countDown = 10 - ((int)theme.OverTime - now);
				countDown = Math.Max(0, countDown);
				int score = 0;
				if (theme.QuestionIndex <= 10)
				{
					score = 15 - countDown;
				}
				else
				{
					score = 5;
				}
				theme.Score += score;
				theme.DailyScore += score;
				theme.TotalScore += score;
			}
			else if (!result && theme.QuestionIndex <= 10)
			{
				int score2 = 5;
				theme.Score += score2;
				theme.DailyScore += score2;
				theme.TotalScore += score2;
			}
			DData response = new DData();
			// After question 10, only a correct answer may continue. Otherwise the method tries to
			// settle the run and returns its rewards with finish=true.
			if ((result || theme.QuestionIndex <= 10) && theme.TryContinue(theme.QuestionIndex, ThemeQuestionPoolConfigCategory.Instance.GetMaxIndex(theme.ID)))
			{
				response.Set("continue", true);
			}
			else if (theme.TryBalance(false))
			{
				response.Set("finish", true);
				response.Set("bonus", role.ExportBonus());
			}
			response.Set("p1", result);
			response.Set("p2", rightReply);
			theme.QuestionIndex++;
			return response;
		}
		#endregion
	}
}
