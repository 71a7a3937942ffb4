/*
 * Runs a per-player node-map challenge across difficulties; state lives on GloryJourneyInfo and
 * each difficulty's enemy nodes live in the domain's GloryJourneyNodeContainer. Enemy teams are
 * built from real players in a power band or from robot copies of the player's own team, and are
 * registered in MatchTeamComponent under an index kept on each node. CMD_ handlers check a
 * request, change finish marks and position through MovePos, and move to the next difficulty
 * through RefreshDiff, which also claims that difficulty's treasures. InitData must run before
 * nodes exist, since robot nodes copy the team it stores under PowerTeamIndex.
 */
using System;
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
	public static class GloryJourneyInfoExtension
	{
		/// <summary>
		/// Number of difficulties. Several places also compare against a literal 4 or MaxDiff - 1
		/// directly, so changing this alone does not move every check.
		/// </summary>
		public const int MaxDiff = 4;
		/// <summary>
		/// Columns of enemy nodes per difficulty; with ColNum nodes each, columns 1..4 hold node
		/// numbers 1..12.
		/// </summary>
		public const int MaxCol = 4;
		/// <summary>
		/// Nodes per column; node number = (col - 1) * ColNum + row, so column 3, row 2 is node 8.
		/// </summary>
		public const int ColNum = 3;
		/// <summary>
		/// Size of the node range: 0 is the start, 1..12 are enemy nodes and MaxLevel - 1 = 13 is
		/// the end node that IsEndNode tests for.
		/// </summary>
		public const int MaxLevel = 14;

		// 初始化数据
		public static async ETTask InitData(this GloryJourneyInfo self)
		{
			// Resets daily counters and draws a new RandomId, which reseeds GetRandomTreasure, so
			// the treasure layout for every difficulty changes after this.
			self.ChallengeTimes = 0;
			self.ChallengeBuyTimes = 0;
			self.RandomId = IdGenerater.GenerateId();
			self.SneakTimes = 0;
			self.SneakDayTimes = 0;
			// Enemy power bands are percentages of this snapshot of the player's max power, not of
			// the live value.
			self.Power = self.Domain.MaxPower;
			// 战力上限
			if (self.Power > 27500000) 
			{
				self.Power = 27500000;
			}
			// Key under which the player's own team is stored in MatchTeamComponent; InitNode
			// loads it as the template for robot teams, so it must be set before any node is
			// built.
			self.PowerTeamIndex = "Gj_"+self.Domain.Guid;
			var powerTeam = await self.Domain.Player.GetPlayerBattleTeam(self.Power);
			SingleComponent<MatchTeamComponent>.Instance.AddOrReplace(powerTeam, self.PowerTeamIndex);
			// Finish marks and treasure claims are cleared before RefreshDiff(true), so the new
			// run starts at difficulty 1 with no passed nodes.
			self.ClearFinisLevel();
			self.ClearTreasureRec();
			await self.RefreshDiff(true);
		}

		// 难度切换
		public static async ETTask RefreshDiff(this GloryJourneyInfo self, bool isInit, bool isCrush = false)
		{
            // Claims the treasures of the difficulty being left before Diff changes; in crush mode
            // the finish-record check is skipped.
            self.RecAllTreasure(self.Diff, isCrush);
			// isInit restarts at difficulty 1; otherwise the run goes to the next difficulty.
			self.Diff = isInit ? 1: self.Diff + 1;
			self.Pos = 0;
			self.MaxCol = 0;
			// Each node owns a team entry in MatchTeamComponent, so entries are removed before the
			// container is cleared; otherwise they would stay registered with nothing pointing at
			// them.
			foreach (GloryJourneyNodeEns value in self.Domain.GloryJourneyNodeContainer.Values)
			{
				SingleComponent<MatchTeamComponent>.Instance.Remove(value?.TeamIndex);
			}
			self.Domain.GloryJourneyNodeContainer.Clear();
			self.ChallengePos = 0;
			// Drops any saved mid-battle enemy state, since it belongs to a node of the old
			// difficulty.
			self.ChallengeData = null;
			// Records Diff - 1, the highest difficulty completed so far.
			self.Domain.SetTaskMaxRecord((int)PlayTaskType.GloryJourney, self.Diff - 1);	// 每天通过最大难度
			
			// Normal play builds only the first column; crush builds all columns at once.
			await self.InitNodes(isCrush ? MaxCol : 1);
        }

		/// <summary>
		/// 容器初始化列数据
		/// </summary>
		/// <param name="self"></param>
		/// <param name="targetCol"></param>
		public static async ETTask InitNodes(this GloryJourneyInfo self, int targetCol, bool isForce=false)
		{
			// Returns early if columns up to targetCol already exist, unless isForce rebuilds from
			// column 1. Example: MaxCol 1, targetCol 2 builds only column 2.
			if (!isForce && self.MaxCol >= targetCol)
			{
				return;
			}
			// targetCol above MaxCol (4) does nothing and leaves MaxCol unchanged.
			if (targetCol > MaxCol)
			{
				return;
			}
			var nodes = self.Domain.GloryJourneyNodeContainer;
			var power = self.Power;
			int startCol = isForce ? 1: self.MaxCol + 1;
			targetCol = Math.Min(targetCol, MaxCol);
			for (int col = startCol; col <= targetCol; col++)
			{
				// Columns with every unfinished node already present are skipped, so a forced
				// rebuild only fills gaps.
				if (!self.IsNodesFill(col, false))
				{
					List<RankRecord> playerList = null;
					long diffPower = power;
					Fix64 percent = Fix64.one;
					// Match config key is difficulty * 10 + column, e.g. difficulty 3, column 2
					// gives 32.
					int matchNo = self.Diff *10 + col;
					var matchConfig = GloryJourneyMatchConfigCategory.Instance.Get(matchNo);
					if (matchConfig != null)
					{
						// Band is [Power * Start / 100, Power * End / 100 - 1]; with Power
						// 1,000,000, Start 80 and End 100 it is 800,000..999,999. Without a config
						// the robot target stays at the full Power.
						var minPower = power * matchConfig.Start /100;
						var maxPower = power * matchConfig.End /100 - 1;
						percent = Fix64.New(matchConfig.End) / Fix64.hundred;
                        diffPower = maxPower;
						// Asks for at most ColNum players of the same zone in the band, excluding
						// this player by Guid.
						playerList = await SingleComponent<PlayerComponent>.Instance.QueryZonePlayersByPower(minPower, maxPower, self.Domain.Guid, ColNum);
					}
					// Draws ColNum robot ids; the loop reads robotIds[i - 1] for i from 1 to
					// ColNum and adds 1 to each.
					int[] robotIds = RandomX.I.SelectNFromM(ColNum + 2, ColNum);
					for (int i  = 1; i <= ColNum; i++)
					{
						int pos = (col - 1) * ColNum + i;
                        // Skips nodes already finished or already in the container, so a partial
                        // column is only topped up.
                        if (!self.IsFinishLevel(self.Diff, pos) && !nodes.Contains(pos.UID()))
						{
							RankRecord value = null;
							long stdPower = diffPower;
							if (playerList != null && playerList.Count > 0)
							{
								// Takes players from the end of the list and removes each one, so
								// no player fills two nodes of a column; when the list runs out,
								// the remaining nodes use the band maximum.
								value = playerList[playerList.Count - 1];
								stdPower = value.Score;
								playerList.Remove(value);
							}
                            await self.InitNode(pos, diffPower, stdPower, value, percent, robotIds[i-1]+1);
                        }
					}
				}
			}
			self.MaxCol = targetCol;
		}

		/// <summary>
		/// Builds one enemy node at nodeNo. It tries a real player's team first and falls back to a
		/// robot, and in both cases stores the MatchTeamComponent index on the node so it can be
		/// removed later.
		/// </summary>
		public static async ETTask InitNode(this GloryJourneyInfo self, int nodeNo, long stdPower, long power, RankRecord record, Fix64 percent, int robotId)
		{
			var nodes = self.Domain.GloryJourneyNodeContainer;
			var powerTeam = SingleComponent<MatchTeamComponent>.Instance.GetTeam(self.PowerTeamIndex);
			var node = nodes.New(nodeNo.UID(), new DData()) as GloryJourneyNodeEns;
			// A record for this same player is never used as an opponent; it falls through to a
			// robot.
			if (record != null && record.Guid != self.Domain.Guid)
			{
				var actorId = record.Guid.UID();
				var team = await Api.Player.GetTeamAsync(actorId, TeamType.General);
				if (team != null)
				{
					var power1 = TeamData.GetTempTeamPower(team);
					var diff = Math.Abs(power1 - power);
					// The real team is accepted only if its current power is within 15% of power.
					// Example: power 1,000,000 accepts 850,000..1,150,000.
					if (diff <= power * 0.15d)
					{
						node.Power = power1;
						node.ActorId = actorId;
						// An empty key lets MatchTeamComponent assign the index that is saved on
						// the node.
						var matchEntity = SingleComponent<MatchTeamComponent>.Instance.Add(team, "");
						matchEntity.Power = power1;
						node.TeamIndex = matchEntity.Index;
						// Returns so a matched real player does not also get a robot.
						return;
					}
				}
			}
			var actorId2 = IdGenerater.GenerateId();
			// Robot team is built from the player's stored template team under a new actor id.
			var team2 = TeamData.CreateRefRobotTeam(actorId2, powerTeam, default(Fix64));
			// Adds a random offset of Next(-10, 15) thousandths to stdPower; a roll of 5 on
			// 1,000,000 gives 1,005,000.
			long stdPower2 = stdPower + (long)(stdPower* RandomX.I.Next(-10, 15) / 1000f);
			// Scales the robot team to the target; the power it returns is what the node and match
			// entry record.
			long power2 = TeamData.GetTempTeamPower2Target(team2, stdPower2);
			team2.SetLong("ActorId", actorId2);
			team2.SetLong("power", power2);
			team2.SetBoolean("IsRobot", true);
			node.IsRobot = true;
			node.Power = power2;
			var matchEntity2 = SingleComponent<MatchTeamComponent>.Instance.Add(team2, "");
			matchEntity2.Power = power2;
			matchEntity2.IsRobot = true;
			node.TeamIndex = matchEntity2.Index;
		}

		/// <summary>
		/// Returns true when every node in the range is either finished at the current difficulty
		/// or present in the container.
		/// </summary>
		public static bool IsNodesFill(this GloryJourneyInfo self, int targetCol, bool isAll)
		{
			var nodes = self.Domain.GloryJourneyNodeContainer;
			// isAll checks from node 1; otherwise only targetCol's own nodes are checked, e.g.
			// column 2 checks nodes 4..6.
			int startCol = isAll ? 1 : (targetCol -1) * ColNum +1;
			int endCol = targetCol * ColNum;
			for (int i = startCol; i <= endCol; i++)
			{
				if (!self.IsFinishLevel(self.Diff, i) && !nodes.Contains(i.UID()))
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// 移动到新的节点
        /// </summary>
        /// <param name="self"></param>
        /// <param name="no">移动到的节点</param>
        /// <param name="initNext">是否初始化下一列节点</param>
        /// <returns></returns>
        public static async ETTask MovePos(this GloryJourneyInfo self, int no, bool initNext = true)
		{
			// Moving to the current node or to the start is a no-op.
			if (self.Pos == no || no == 0)
			{
				return;
			}
			var isPass = self.IsFinishLevel(self.Diff, no);
			if (!isPass)
			{
				// On a first pass the node is marked finished and its enemy team and node are
				// removed, so it cannot be challenged again.
				self.SetFinisLevel(self.Diff, no, true);
                // 剔除机器人
                var nodeEns = self.Domain.GloryJourneyNodeContainer.GetNode(no);
				SingleComponent<MatchTeamComponent>.Instance.Remove(nodeEns?.TeamIndex);
				self.Domain.GloryJourneyNodeContainer.Remove(no.UID());
			}
			// The end node is a terminal step: Pos stays at the last normal node and the
			// difficulty change is left to the caller.
			if (IsEndNode(no))
			{
				if (!isPass)
				{
					// Bumps the 20000 + Diff and 10000 + Diff counters; with Diff 2 these are
					// 20002 and 10002.
					self.AddRecord(20000 + self.Diff, 1);
					self.AddRecord(10000 + self.Diff, 1);
					var rewards = self.GetNodeReward(self.Diff, no);
					if (rewards != null)
					{
						self.Domain.GiveBonus(rewards, "荣耀征途");
					}
					SingleComponent<GiftPackComponent>.Instance.TryPushGloryJourney(self.Domain);
					// A first clear of difficulty 4 or higher, with enough max power, earns one
					// quick-challenge credit; CanQuick needs three.
					if (self.Diff >= 4 && self.Domain.MaxPower >= CommonConfig.GloryJourney_QuickPower)
					{
						self.AddQuickCount(1);
					}
				}
				return;
			}
			self.Pos = no;
			if (!isPass)
			{
				// Column of the node: (8 - 1) / 3 + 1 = 3.
				var level = (self.Pos -1) / ColNum + 1;
				var rewards = self.GetNodeReward(self.Diff, self.Pos);
				if (rewards != null)
				{
					self.Domain.GiveBonus(rewards, "荣耀征途");
					if (ThemeExtension.IsInThemeWelcomeBack(self.Domain.Player))
					{
						// The extra grant with argument 3 runs only while the welcome-back theme
						// applies to this player.
						self.Domain.GiveBonus(rewards, "荣耀征途", 3);
					}
					// 骨瓷国运
					SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(self.Domain, (int)FunctionType.GloryJourney, 1, "荣耀征途", (int)ThemeType.GuCiGuoYun);
					// 曙光预备
					SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(self.Domain, (int)FunctionType.GloryJourney, 1, "荣耀征途", (int)ThemeType.ShuGuangYuBei);
				}
				// PassMax is set once a column-4 node of difficulty 4 is passed with Power at or
				// above the crush threshold; CheckCrushCond requires this flag.
				if (!self.PassMax && level == 4 && self.Diff == 4 && self.Power >= CommonConfig.GloryJourney_CurshPower)
				{
					self.PassMax = true;
				}
				// Builds the next column so its nodes can be opened; QuickBattle passes initNext
				// false to skip this.
				if (initNext && self.MaxCol < level + 1)
				{
					await self.InitNodes(level +1);
				}
			}
		}

        /// <summary>
        ///领取指定难度的所有宝箱
        /// </summary>
        /// <param name="self"></param>
        /// <param name="diff"></param>
        public static void RecAllTreasure(this GloryJourneyInfo self, int diff, bool isCrush)
        {
            // Difficulty 0 or below has no treasures.
            if (diff <= 0)
            {
                return;
            }
            var allTreasure = self.GetRandomTreasure(diff);
            if (allTreasure == null)
            {
                return;
            }
            var player = self.Domain.Player;
            for (int treasureNo = 0; treasureNo < allTreasure.Count; treasureNo++)
            {
                // Treasure index 0..3 is checked against the claimed marks so nothing is paid
                // twice.
                if (!self.IsTreasureReceived(diff, treasureNo))
                {
                    int num = allTreasure[treasureNo];
                    // Outside crush, a treasure is skipped unless one of its two linked nodes is
                    // finished.
                    if (!isCrush)
                    {
                        var errorCode = self.CanTreasureRecByRecord(diff, num);
                        if (!string.IsNullOrEmpty(errorCode))
                        {
                            continue;
                        }
                    }
                    // Marked claimed before the bonus is rolled; the mark is set even if the
                    // treasure config is missing.
                    self.SetTreasureReceived(diff, treasureNo);
                    // The last digit of the encoded treasure is its level, which is used as the
                    // treasure config id.
                    int difficulty = num % 10;
                    var treasure = GloryJourneyTreasureConfigCategory.Instance.Get(difficulty);
                    if (treasure != null)
                    {
                        var bonus = treasure.GetBonusInfos();
                        // One bonus entry is picked at random from the treasure's list.
                        var bonusInfo = bonus[RandomX.I.Next(bonus.Count)];
                        if (bonusInfo != null)
                        {
                            player.GiveBonus(bonusInfo.ClassId, bonusInfo.Amount, isCrush ? "荣耀征途碾压" : "荣耀征途");
                            if (ThemeExtension.IsInThemeWelcomeBack(player))
                            {
                                player.GiveBonus(bonusInfo.ClassId, bonusInfo.Amount, isCrush ? "荣耀征途碾压" : "荣耀征途", 3);
                            }
                        }
                    }
                }
            }
        }

        public static bool RecDailyTask(this GloryJourneyInfo self)
        {
            // Claims every enabled task whose stored level equals its config level, advancing each
            // by one; the return value tells whether any were claimed.
            var allDailyTask = GloryJourneyTaskConfigCategory.Instance.GetAllEnableTasks(self.Domain.Player);
            bool ishave = false;
            for (int i = 0; i < allDailyTask.Count; i++)
            {
                var task = allDailyTask[i];
                int r = self.GetTaskLevel(task.TaskId);
                if (r == task.Level)
                {
                    // Setting level + 1 makes the same entry unequal next time, so each level pays
                    // once.
                    self.SetTaskLevel(task.TaskId, task.Level + 1);
                    var bonusInfos = task.GetBonusInfos();
                    self.Domain.GiveBonus(bonusInfos, "荣耀征途");
                    ishave = true;
                }
            }
            return ishave;
        }

        // 【荣耀征途】重置
        public static async ETTask<string> Reset(this GloryJourneyInfo self)
        {
            var player = self.Domain.Player;
            var times = self.ResetTimes;
            // The first reset of the day is free and only logs a zero diamond spend; later resets
            // cost 500 diamonds.
            if (times > 0)
            {
                if (!player.CheckDiamond(500))
                {
                    return "NotEnough_Diamond";
                }
                player.UseDiamond(500, "荣耀征途");
            }
            else
            {
                LogUtil.LogDiamond(player.Role, player.Profile.Diamond, 0, "荣耀征途");
            }
            // Counts the reset under record key 20005.
            self.AddRecord(20005, 1);
            self.ResetTimes++;
            //领取当前难度的宝箱
            self.RecAllTreasure(self.Diff, false);
            // 取消后再开始
            var bossNo = 13;
            // If the end node is open but not yet stepped on, stepping on it first pays its reward
            // before the run is wiped.
            var state = self.GetState(self.Diff, bossNo);
            if (state == GloryJourneyState.Open)
            {
                await self.MovePos(bossNo);
            }
            // InitData regenerates RandomId, clears finish and treasure marks and restarts at
            // difficulty 1.
            await self.InitData();
            return null;
        }

        // 【荣耀征途】提供指定难度指定次数挑战
        public static async ETTask<int> QuickBattle(this GloryJourneyInfo self, bool stopPower, bool stopFail, bool includeBuyTimes = true)
        {
            var player = self.Domain.Player;
            var container = player.GloryJourneyNodeContainer;
            for (int diff = self.Diff; diff <= GloryJourneyInfoExtension.MaxDiff; diff++)
            {
                int no = self.Pos;
                while (true)
                {
                    // Node states are read at self.Diff, which RefreshDiff below advances, while
                    // diff only counts loop rounds.
                    var state = self.GetState(self.Diff, no);
                    // Passed nodes are skipped one column ahead (+3, same row) until the end node
                    // is reached.
                    if (state == GloryJourneyState.Pass && no < GloryJourneyInfoExtension.MaxLevel - 1)
                    {
                        no = no + ColNum;
                        continue;
                    }
                    else if (no >= GloryJourneyInfoExtension.MaxLevel - 1)
                    {
                        // Steps onto the end node to collect its reward, then goes to the next
                        // difficulty unless already at the last.
                        await self.MovePos(GloryJourneyInfoExtension.MaxLevel - 1);
                        if (self.Diff >= GloryJourneyInfoExtension.MaxDiff)
                        {
                            // 开始扫荡
                            break;
                        }
                        await self.RefreshDiff(false);
                        break;
                    }

                    // 剩余挑战次数不多的时候直接往上冲
                    var challengeTimes = 16 - self.ChallengeTimes;
                    if (includeBuyTimes)
                    {
                        challengeTimes += self.ChallengeBuyTimes;
                    }
                    if (challengeTimes <= 0)
                    {
                        break;
                    }
                    int maxChallengeTimes = 5;  // 固定最大激战次数,满足章节过，5次激战，第一章5次，第2章4次，第3章3次，第4章2次，第5章1次
                    // Column of the node: for node 7, (7 - 1) / 3 + 1 = 3.
                    var col = (no - 1) / GloryJourneyInfoExtension.ColNum + 1;
                    // Below the last difficulty, with at least 5 - col attempts left (4 in column
                    // 1, 1 in column 4), the node is passed without a battle but still costs one
                    // attempt.
                    if (diff < GloryJourneyInfoExtension.MaxDiff && challengeTimes >= maxChallengeTimes - col)
                    {
                        // 更新挑战次数
                        self.ChallengeTimes += 1;
                        self.ChallengeData = null;
                        self.ChallengePos = 0;
                        // initNext false: the next column is not built here.
                        await self.MovePos(no, false);
                        continue;
                    }
                    var value = container.GetNode(no);
                    // A node missing from the container ends this difficulty's walk.
                    if (value == null)
                    {
                        break;
                    }
                    var combatPower = value.GetPower();
                    // 不能继续挑战了停止
                    if (stopPower && player.MaxPower < combatPower)
                    {
                        return 1;
                    }
                    // A node below 90% of the player's max power is won without a battle, e.g. max
                    // power 1,000,000 auto-wins against anything under 900,000.
                    if (player.MaxPower * 0.9d > value.GetPower())
                    {
                        // 更新挑战次数
                        self.ChallengeTimes += 1;
                        self.ChallengeData = null;
                        self.ChallengePos = 0;
                        if (self.MaxPower < combatPower)
                        {
                            self.MaxPower = combatPower;
                        }
                        await self.MovePos(no);
                        continue;
                    }
                    else // 发起挑战
                    {
                        var seed = IdGenerater.GenerateId();
                        var battleType = BattleType.GloryJourney;
                        player.AddBattle(battleType, seed, TeamType.General, true);
                        // Retrying the node lost last time reuses the saved enemy state as the
                        // "eteamcache" fill.
                        if (self.ChallengePos == no && self.ChallengeData != null)
                        {
                            var fill = new DData();
                            fill.SetData("eteamcache", self.ChallengeData);
                            player.AddBattleFills(battleType, fill);
                        }
                        var data = await BattleHelper.StartJumpBattle(
                            battleType, player, new DData("no", no), new DData()
                        );
                        // A non-null result from StartJumpBattle is treated as failure here.
                        if (data != null)
                        {
                            return 9;
                        }
                        var ret = await self.After_Battle(no, false);
                        if (!ErrType.IsSuccess(ret))
                        {
                            return 9; //服务端异常终止
                        }
                        // stopFail ends the run when the battle left the node unfinished; finish
                        // is checked at diff.
                        if (stopFail && !self.IsFinishLevel(diff, no))
                        {
                            return 2;
                        }
                    }
                }
            }
            return 0;
        }

        // 【荣耀征途】进入关卡
        public static async ETTask<DData> CMD_GLORYJOURNEY_MOVE(this GloryJourneyInfo self, Player player, DData args)
        {
            int no = args.QueryInt("no");
            // 检测该关可进入
            var state = self.GetState(self.Diff, no);
            switch (state)
            {
                // Closed and view-only nodes cannot be entered.
                case GloryJourneyState.Close:
                case GloryJourneyState.View:
                    {
                        return ResponseUtil.CommonError("Data_Error");
                    }
                case GloryJourneyState.Pass:
                    {
                        // 自动进入
                        if (IsEndNode(no))
                        {
                            // The last difficulty has no next one, so a passed end node there is
                            // rejected.
                            if (self.Diff >= GloryJourneyInfoExtension.MaxDiff)
                            {
                                return ResponseUtil.CommonError("Data_Error");
                            }
                            await self.RefreshDiff(false);
                        }
                        else
                        {       // 手动进入关卡
                            // A passed normal node only moves Pos; no reward or finish change.
                            self.Pos = no;
                        }
                    }
                    break;
                case GloryJourneyState.Open:
                    {
                        // Only the end node may be moved to while open; normal open nodes must be
                        // won through a battle.
                        if (IsEndNode(no))
                        {       // 终点的移动
                            await self.MovePos(no);
                            var transmit = args.QueryBoolean("transmit");
                            // transmit also advances to the next difficulty right after the end
                            // node's reward.
                            if (transmit && self.Diff < GloryJourneyInfoExtension.MaxDiff)
                            {
                                await self.RefreshDiff(false);
                            }
                        }
                        else
                        {
                            return ResponseUtil.CommonError("Data_Error");
                        }
                    }
                    break;
            }
            return ResponseUtil.Success;
        }

        // 【荣耀征途】开始战斗
        public static async ETTask<DData> CMD_GLORYJOURNEY_START(this GloryJourneyInfo self, Player player, DData args)
		{
			int no = args.QueryInt("no");
            bool isSweep = args.QueryBoolean("isSweep");
            string error = self.CanChallenge(no);
            if (!string.IsNullOrEmpty(error))
            {
                return ResponseUtil.CommonError(error);
            }
            long seed = IdGenerater.GenerateId();
			DData response = new DData();
			// 添加战斗信息
			var battleType = BattleType.GloryJourney;
			player.AddBattle(battleType, seed, TeamType.General, true);
			// A retry of the node lost last time carries its saved enemy state into the battle.
			if (self.ChallengePos == no && self.ChallengeData != null)
			{
				var fill = new DData();
				fill.SetData("eteamcache", self.ChallengeData);
				player.AddBattleFills(battleType, fill);
			}
			bool isJump = true;
            // A sweep skips the battle only below the last difficulty; at the last difficulty or
            // without isSweep a real battle is started.
            if (!isSweep || self.Diff >= MaxDiff)
            {
                isJump = false;
                var data = await BattleHelper.StartJumpBattle(battleType, player, args, response);
                if (data != null)
                {
                    // A non-null result from StartJumpBattle is sent back as is and After_Battle
                    // is not run.
                    return data;
                }
			}
			// 处理战斗结果
			await self.After_Battle(no, isJump);
            response.Set("seed", seed);
			response.Set("bonus", player.Role.ExportBonus());
			return response;
		}

		/// <summary>
		/// Settles a battle on node no: re-checks CanChallenge, uses one attempt, and on a win
		/// moves onto the node; on a loss it keeps the enemy's end state for a retry.
		/// </summary>
		public static async ETTask<DData> After_Battle(this GloryJourneyInfo self, int no, bool isJump)
		{
			var battleType = BattleType.GloryJourney;
			var player = self.Domain.Player;
			// 检测该关可进入
			string error = self.CanChallenge(no);
			if (!string.IsNullOrEmpty(error))
			{
				return player.CommonError(battleType, error);
			}
			// 处理战斗结果
			DData battleDb = null;
			if (!isJump)
			{
				// A real battle must have a stored battle record; without one no attempt is used
				// and nothing changes.
				battleDb = player.GetBattleDb(battleType);
				if (battleDb == null)
				{
					return player.CommonError(battleType, "Data_Error");
				}
			}
			// The battle entry is removed before the result is applied.
			player.RemoveBattle(battleType);
			// 标记本次引入已挑战
			self.ChallengeTimes += 1;
			// A missing record (jump battle) counts as a win.
			bool iswin = battleDb?.QueryBoolean("iswin") ?? true;
			var container = self.Domain.GloryJourneyNodeContainer;
			var value = container.GetNode(no);
			if (iswin)
			{
				self.ChallengeData = null;
				self.ChallengePos = 0;
				var combatPower = value?.GetPower() ?? 0;
				// MaxPower keeps the highest enemy power beaten so far.
				if (self.MaxPower < combatPower)
				{
					self.MaxPower = combatPower;
				}
				await self.MovePos(no);
			}
			else
			{
				// The end state of the loss is saved with its node, and START or QuickBattle reuse
				// it only for this same node.
				self.ChallengePos = no;
				self.ChallengeData = battleDb?.QueryData("fill")?.QueryData("eteamcacheEnd");
			}
			return ResponseUtil.Success;
		}

        // 【荣耀征途】碾压通关
        public static async ETTask<DData> CMD_GLORYJOURNEY_CRUSH(this GloryJourneyInfo self, Player player, DData args)
        {
            var remain = self.GetChallengeRemain();
            if (remain <= 0)
            {
                return ResponseUtil.CommonError("GloryJourney_Challenge_NoTimes");
            }
            string variable = self.CanCrush();
            if (!string.IsNullOrEmpty(variable))
            {
                return ResponseUtil.CommonError(variable);
            }
            // Uses the base 16 minus used attempts, at least 1; at 4 or more difficulty 4's nodes
            // are also marked finished.
            int challengeTimes = Math.Max(1, 16 - self.ChallengeTimes);
            bool finishDiff = challengeTimes >= 4;
            LogUtil.LogDiamond(player.Role, player.Profile.Diamond, 0, "荣耀征途碾压");
            // 先领取所有难度的宝箱
            for (int diff = 1; diff <= 4; diff++)
            {
                self.RecAllTreasure(diff, true);
            }
            // Walks from difficulty 4 down to the current one, spending up to 4 attempts per
            // difficulty. Example: 11 attempts give 4 to difficulty 4, 4 to difficulty 3 and 3 to
            // difficulty 2.
            for (int diff = GloryJourneyInfoExtension.MaxDiff; diff >= self.Diff; diff--)
            {
                if (challengeTimes <= 0)
                {
                    break;
                }
                // 最多通过多少关
                int passCount = Math.Min(challengeTimes, 4);
                // Below difficulty 4 the end node is marked finished and rewarded once.
                if (diff != GloryJourneyInfoExtension.MaxDiff)
                {
                    int l = GloryJourneyInfoExtension.MaxLevel - 1;
                    bool passboss = self.IsFinishLevel(diff, l);
                    if (!passboss)
                    {
                        self.SetFinisLevel(diff, l);
                        self.AddRecord(20000 + diff, 1);
                        self.AddRecord(10000 + diff, 1);
                        var rewards = self.GetNodeReward(diff, l);
                        if (rewards != null)
                        {
                            self.Domain.GiveBonus(rewards, "荣耀征途碾压");
                        }
                    }
                }
                // Starts at node 12 and steps back 3 each round, so the paid nodes are 12, 9, 6
                // and 3, one per column.
                int pos = GloryJourneyInfoExtension.MaxLevel - 2;
                for (int i = 0; i < passCount; i++)
                {
                    var rewards = self.GetNodeReward(diff, pos);
                    if (rewards != null)
                    {
                        self.Domain.GiveBonus(rewards, "荣耀征途碾压");
                        if (ThemeExtension.IsInThemeWelcomeBack(player))
                        {
                            self.Domain.GiveBonus(rewards, "荣耀征途碾压", 3);
                        }
                        // 骨瓷国运
                        SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(self.Domain, (int)FunctionType.GloryJourney, 1, "荣耀征途碾压", (int)ThemeType.GuCiGuoYun);
                        // 曙光预备
                        SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(self.Domain, (int)FunctionType.GloryJourney, 1, "荣耀征途碾压", (int)ThemeType.ShuGuangYuBei);
                    }
                    if (finishDiff && GloryJourneyInfoExtension.MaxDiff == diff)
                    {
                        self.SetFinisLevel(4, pos);
                    }
                    pos -= 3;
                }
                challengeTimes -= passCount;
            }
            self.ChallengePos = 0;
            self.ChallengeData = null;
            // Uses all base attempts; only bought ones remain.
            self.ChallengeTimes = 16;
            // Setting Diff to 3 before RefreshDiff makes it claim difficulty 3's treasures in
            // crush mode, then land on 4 with all columns built.
            if (self.Diff < 4)
            {
                self.Diff = 3;
                await self.RefreshDiff(false, true);
            }
            else
            {
                await self.InitNodes(GloryJourneyInfoExtension.MaxCol);
            }
            self.Diff = 4;
            // Pos 12 is marked finished and its node removed, so the end node (13) opens and
            // MovePos pays its reward.
            self.Pos = 12;
            self.SetFinisLevel(self.Diff, self.Pos);
            self.Domain.GloryJourneyNodeContainer.Remove(self.Pos.UID());
            await self.MovePos(GloryJourneyInfoExtension.MaxLevel -1);
            var container = self.Domain.GloryJourneyNodeContainer;
            var value = container.GetNode(self.Pos);
            // A missing node counts as power 0, which leaves MaxPower as it is.
            var combatPower = value?.GetPower() ?? 0;
            if (self.MaxPower < combatPower)
            {
                self.MaxPower = combatPower;
            }
            return ResponseUtil.Success;
        }

        // 【荣耀征途】重置
        public static async ETTask<DData> CMD_GLORYJOURNEY_RESET(this GloryJourneyInfo self, Player player, DData args)
        {
            var times = self.ResetTimes;
            // At most two resets per day; UpdateDaily clears the count.
            if (times >= 2)
            {
                return ResponseUtil.CommonError("GloryJourney_Reset_NoTimes");
            }
            string error;
            // Reset returns null on success or an error code such as a diamond shortage.
            if (!string.IsNullOrEmpty(error= await self.Reset()))
            {
                return ResponseUtil.CommonError(error);
            }
            return ResponseUtil.Success;
        }

        // 【荣耀征途】领取指定宝箱
        public static async ETTask<DData> CMD_GLORYJOURNEY_RECEIVE(this GloryJourneyInfo self, Player player, DData args)
        {
            int no = args.QueryInt("no");
            // The request's no is the treasure index 0..3 in the current difficulty's list.
            var recRet = self.CanTreasureRec(self.Diff, no);
            string error = recRet.Item1;
            int treasureNum = recRet.Item2;
            if (!string.IsNullOrEmpty(error))
            {
                return ResponseUtil.CommonError(error);
            }
            // CanTreasureRec returns the level digit, which is used as the treasure config id.
            var treasure = GloryJourneyTreasureConfigCategory.Instance.Get(treasureNum);
            if (treasure == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Marked claimed before the bonus is rolled.
            self.SetTreasureReceived(self.Diff, no);
            var bonus = treasure.GetBonusInfos();
            var bonusInfo = bonus[RandomX.I.Next(bonus.Count)];
            player.GiveBonus(RewardInfo.Create(bonusInfo.ClassId, bonusInfo.Amount), "荣耀征途");
            if (ThemeExtension.IsInThemeWelcomeBack(player))
            {
                player.GiveBonus(RewardInfo.Create(bonusInfo.ClassId, bonusInfo.Amount, 3), "荣耀征途", 3);
            }
            return ResponseUtil.Success;
        }
        // 【荣耀征途】将节点设置为奇袭
        public static async ETTask<DData> CMD_GLORYJOURNEY_SNEAK(this GloryJourneyInfo self, Player player, DData args)
        {
            int no = args.QueryInt("no");
            // Checks run on player.GloryJourneyInfo, while the cost and node update use self.
            var error = player.GloryJourneyInfo.CanSneak(no);
            if (!string.IsNullOrEmpty(error))
            {
                return ResponseUtil.CommonError(error);
            }
            // The cost is read before SneakDayTimes is incremented, so the day's first sneak is
            // free and the second costs 100.
            var diamond = self.GetSneakCost();
            self.Domain.UseDiamond(diamond, "荣耀征途奇袭");
            self.SneakDayTimes++;
            self.SneakTimes++;
            var container = self.Domain.GloryJourneyNodeContainer;
            var value = container.GetNode(no);
            value.IsSneak = true;
            return ResponseUtil.Success;
        }

        // 【荣耀征途】购买挑战次数
        public static async ETTask<DData> CMD_GLORYJOURNEY_TIMES(this GloryJourneyInfo self, Player player, DData args)
        {
            int num = args.QueryInt("num");
            if (num <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            //默认每次1挑战次数   
            long itemAmount = player.GetItemNum(1273);
            if (itemAmount < num)
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            // Item removed before the count is raised; the num check above rules out a zero or
            // negative buy.
            player.CostItem(1273, num, "荣耀征途", true);
            self.ChallengeBuyTimes += num;
            return ResponseUtil.Success;
        }

        // 【荣耀征途】领取任务(设置为通过)
        public static async ETTask<DData> CMD_GLORYJOURNEY_TASK(this GloryJourneyInfo self, Player player, DData args)
        {
            int taskId = args.QueryInt("taskId");
            int level = args.QueryInt("level");
            string error = self.CanReceiveTask(taskId, level);
            if (!string.IsNullOrEmpty(error))
            {
                return ResponseUtil.CommonError(error);
            }
            var taskConfig = GloryJourneyTaskConfigCategory.Instance.GetTask(taskId, level);
            // Group 0 tasks are claimed all together through RecDailyTask; others advance one
            // level and pay their own bonus.
            if (taskConfig.Group == 0)
            {
                self.RecDailyTask();
            }
            else
            {
                self.SetTaskLevel(taskId, level + 1);
                player.GiveBonus(taskConfig.GetBonusInfos(), "荣耀征途");
            }
            return ResponseUtil.Success;
        }

        // 【荣耀征途】初始化数据
        public static async ETTask<DData> CMD_GLORYJOURNEY_INIT(this GloryJourneyInfo self, Player player, DData args)
		{
			// A missing RandomId or Power means the run was never set up, so it is built from
			// scratch.
			if (self.RandomId <= 0 || self.Power <= 0)
			{
				await self.InitData();
			}
			else if (!self.IsLoadEnemy())
			{
				// Otherwise, if any unfinished enemy node lacks its team, all columns are rebuilt
				// with force; existing nodes are kept.
				await self.InitNodes(MaxCol, true);
			}
			return ResponseUtil.Success;
		}

        // 快速挑战
        public static async ETTask<DData> CMD_GLORYJOURNEY_QUICK(this GloryJourneyInfo self, Player player, DData args)
        {
            // Number of quick rounds to run; each round can crush or auto-battle and may reset
            // between rounds.
            int count = args.QueryInt("count");
            if (count <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            string error = self.CanQuick();
            if (!string.IsNullOrEmpty(error))
            {
                return ResponseUtil.CommonError(error);
            }
            // Stays at EnumQuick.Default unless a reset fails or QuickBattle stops.
            int stopType = (int)EnumQuick.Default;
            int recordBuy = 0;
            for (int i = 0; i < count; i++)
            {
                // 检查是否可以重置
                var remain = self.GetChallengeRemain();
                // No attempts left, or the last difficulty's end node reachable, means this round
                // can only reset.
                if (remain <= 0 || self.IsPass(MaxDiff))
                {
                    // Resets only when this is not the last round and fewer than two resets were
                    // used today.
                    if (i != count - 1 && self.ResetTimes < 2)
                    {
                        if (self.ChallengeBuyTimes > 0)
                        {
                            // Unspent bought attempts are saved, since Reset's InitData zeroes
                            // ChallengeBuyTimes. Example: 3 bought, 17 used gives 16 + 3 - 17 = 2,
                            // kept within 0..3.
                            recordBuy = Math.Clamp((16 + self.ChallengeBuyTimes) - self.ChallengeTimes, 0, self.ChallengeBuyTimes);
                        }
                        if (!string.IsNullOrEmpty(error = await self.Reset()))
                        {
                            stopType = (int)EnumQuick.ResetFail;
                            break;
                        }
                        self.ChallengeBuyTimes = recordBuy;
                    }
                    continue;
                }

                // 判断碾压
                error = self.CanCrush();
                if (string.IsNullOrEmpty(error))
                {
                    // Crush is used whenever allowed, otherwise QuickBattle plays node by node.
                    await self.CMD_GLORYJOURNEY_CRUSH(player, args);
                }
                else
                {
                    // 下一次准备
                    bool stopPower = args.QueryBoolean("stopPower");
                    bool stopFail = args.QueryBoolean("stopFail");
                    stopType = await self.QuickBattle(stopPower, stopFail);
                    // A QuickBattle result above Default ends all rounds.
                    if (stopType > (int)EnumQuick.Default)
                    {
                        break;
                    }
                }
                // After a round, resets ahead of the next one if this run is spent, keeping
                // unspent bought attempts as above.
                if (i != count -1 && self.ResetTimes < 2)
                {
                    remain = self.GetChallengeRemain();
                    if (remain <= 0 || self.IsPass(MaxDiff))
                    {
                        if (self.ChallengeBuyTimes > 0)
                        {
                            recordBuy = Math.Clamp((16 + self.ChallengeBuyTimes) - self.ChallengeTimes, 0, self.ChallengeBuyTimes);
                        }
                        if (!string.IsNullOrEmpty(error = await self.Reset()))
                        {
                            stopType = (int)EnumQuick.ResetFail;
                            break;
                        }
                        self.ChallengeBuyTimes = recordBuy;
                    }
                }
            }
            DData response = new DData();
            // With no stop, the current difficulty's treasures are claimed and an open end node is
            // stepped on for its reward.
            if (stopType <= (int)EnumQuick.Default)
            {
                // 已经通关，直接移动到最后一节点
                self.RecAllTreasure(self.Diff, false);
                int bossPos = GloryJourneyInfoExtension.MaxLevel - 1;
                var state = self.GetState(self.Diff, bossPos);
                if (state == GloryJourneyState.Open)
                {
                    await self.MovePos(bossPos);
                }
            }
            else
            {
                // The reason for stopping is reported to the client.
                response.SetInt("stopType", stopType);
            }
            response.Set("bonus", player.Role.ExportBonus());
            return response;
        }
        // 最后节点位置固定
        public static bool IsEndNode(int no)
        {
            // The end node is 13 (MaxLevel - 1).
            return no == 13;
        }
        // 当前全节点已初始化
        public static bool IsInitNodes(this GloryJourneyInfo self)
        {
            // Compares built columns with Pos's zero-based column; Pos 7 needs MaxCol of at least
            // 2, and Pos 0 gives (0 - 1) / 3 = 0 through integer truncation.
            return self.MaxCol >= (self.Pos - 1) / ColNum;
        }

        // 获得快速挑战可用次数
        public static int GetQuickCount(this GloryJourneyInfo self)
        {
            // Quick-challenge credits are stored under key "p14"; AddQuickCount reads and rewrites
            // the same key.
            return self.GetInt("p14", 0);
        }

        // 设置快速挑战可用次数
        public static void SetQuickCount(this GloryJourneyInfo self, int value)
        {
            self.SetInt("p14", value);
        }

        // 累加快速挑战可用次数
        public static void AddQuickCount(this GloryJourneyInfo self, int value)
        {
            int count = self.GetQuickCount();
            count += value;
            self.SetInt("p14", count);
        }
        /// <summary>
        /// 每日更新
        /// </summary>
        /// <param name="self"></param>
        public static void UpdateDaily(this GloryJourneyInfo self)
        {
            // Daily counters reset here; ChallengeTimes and ChallengeBuyTimes are not touched.
            self.ResetTimes = 0;
            self.SneakDayTimes = 0;
            self.ClearDailyRecords();
            var taskIds = GloryJourneyTaskConfigCategory.Instance.GetTaskIds(0);
            for (int i = 0; i < taskIds.Count; i++)
            {
                int taskId = taskIds[i];
                // Level 0 reads back as 1 through GetTaskLevel, so group 0 tasks start at level 1
                // again.
                self.SetTaskLevel(taskId, 0);
            }
        }

        // 是否加载过数据
        public static bool IsLoadEnemy(this GloryJourneyInfo self)
        {
            // Returns false if any unfinished node in the built columns has no node or no team
            // index.
            for (int col = 1; col <= self.MaxCol; col++)
            {
                for (int i = 1; i <= ColNum; i++)
                {
                    int pos = (col - 1) * ColNum + i;
                    // The end node has no enemy team, so scanning stops before it.
                    if (pos >= MaxLevel - 1)    //最后一个是boss
                    {
                        break;
                    }
                    if (!self.IsFinishLevel(self.Diff, pos))
                    {
                        var nodeEns = self.Domain.GloryJourneyNodeContainer.GetNode(pos);
                        if (nodeEns == null || string.IsNullOrEmpty(nodeEns.TeamIndex))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        public static List<int> GetRandomTreasure(this GloryJourneyInfo self, int diff)
        {
            int treasureCount = 4;
            List<int> treasures = new List<int>();
            // Seeded with RandomId + diff, so a difficulty's treasure list is the same on every
            // call until InitData draws a new RandomId.
            var random = RandomX.Get(self.RandomId + diff);
            // Draws treasureCount values; each is offset by treasureCount below.
            var allDifficulty = random.SelectNFromM(10, treasureCount);   //产生难度随机序列
            var TreasurePropConfig = GloryJourneyTreasurePropConfigCategory.Instance.Get(diff);
            for (int i = 0; i < allDifficulty.Length; i++)
            {
                int difficulty = allDifficulty[i] + treasureCount;//增加难度偏移
                int lv;
                if (TreasurePropConfig != null)
                {
                    // The level comes from the per-difficulty weights, or 1..3 from Next(3) + 1
                    // when there is no config.
                    lv = random.Select(TreasurePropConfig.Props) + 1;  //等级1/2 / 3/4 /5/6/7 的概率不一样  1/2级占比高
                }
                else
                {
                    lv = random.Next(3) + 1;
                }
                int no;
                // A difficulty of 14 links back to a random node 11..13; otherwise the linked node
                // is difficulty - 3, floored at 0.
                if (difficulty == GloryJourneyInfoExtension.MaxLevel)
                {
                    no = difficulty - 1 - random.Next(ColNum);            //14大关会往前面几个关随机
                }
                else
                {
                    if (difficulty % 3 <= 1)
                    {
                        no = Math.Max(0, difficulty - 3);
                    }
                    else
                    {
                        no = Math.Max(0, difficulty - 3);
                    }
                }
                // Packs node * 1000 + difficulty * 10 + level. Example: node 5, difficulty 8,
                // level 2 gives 5082; decoding assumes difficulty below 100 and level below 10.
                int num = no * 1000 + difficulty * 10 + lv;
                treasures.Add(num);
            }
            return treasures;
        }

        // 返回宝箱序号
        public static (string, int) CanTreasureRec(this GloryJourneyInfo self, int diff, int no)
        {
            //检测是否领取过
            if (self.IsTreasureReceived(diff, no))
            {
                // Already claimed; the 0 that comes with it is not a config id.
                return ("Reward_Received", 0);
            }
            // 解析难度
            var allTreasure = self.GetRandomTreasure(diff);
            // Index out of range or a non-positive entry is a data error.
            if (allTreasure == null || allTreasure.Count <= no || allTreasure[no] <= 0)
            {
                return ("Data_Error", 0);
            }
            int num = allTreasure[no];
            var errorCode = self.CanTreasureRecByRecord(diff, num);
            // Returns the error (null if claimable) with the level digit: 5082 gives 2.
            return (errorCode, num % 10);
        }

        public static string CanTreasureRecByRecord(this GloryJourneyInfo self, int diff, int num)
        {
            // Unpacks the two linked nodes: 5082 gives node 5 and node 8 (its difficulty field).
            int l = num / 1000;
            int r = num % 1000 / 10;
            // Claimable once either linked node is finished; an entry whose first node is 0 is
            // always claimable.
            if (l > 0 && !self.IsFinishLevel(diff, l) && !self.IsFinishLevel(diff, r))
            {
                return "Data_Error";
            }
            return null;
        }

        // 是否存在可领取宝箱
        public static bool ExistTreasureRec(this GloryJourneyInfo self, int diff)
        {
            // Same check as RecAllTreasure without claiming anything: true as soon as one
            // unclaimed treasure passes.
            if (diff <= 0)
            {
                return false;
            }
            // 解析难度
            var allTreasure = self.GetRandomTreasure(diff);
            if (allTreasure == null)
            {
                return false;
            }
            for (int treasureNo = 0; treasureNo < allTreasure.Count; treasureNo++)
            {
                if (!self.IsTreasureReceived(diff, treasureNo))
                {
                    int num = allTreasure[treasureNo];
                    var errorCode = self.CanTreasureRecByRecord(diff, num);
                    if (string.IsNullOrEmpty(errorCode))
                    {
                        return true;
                    }  
                }
            }
            return false;
        }

        // 实际宝箱序号
        public static int GetTreasureNum(this GloryJourneyInfo self, int diff, int no)
        {
            // Four slots per difficulty: difficulty 2, index 3 maps to 11.
            return diff * 4 + no;
        }
        // 宝箱是否已领取
        public static bool IsTreasureReceived(this GloryJourneyInfo self, int diff, int no)
        {
            int num = self.GetTreasureNum(diff, no);
            // Any positive stored value means claimed.
            return GloryJourneyInfo.TreasureValue.Get(self, num) > 0;
        }
        // 设置宝箱为已领取
        public static void SetTreasureReceived(this GloryJourneyInfo self, int diff, int no)
        {
            int num = self.GetTreasureNum(diff, no);
            GloryJourneyInfo.TreasureValue.Set(self, num, 1);
        }

        // 清除宝箱数据
        public static void ClearTreasureRec(this GloryJourneyInfo self)
        {
            GloryJourneyInfo.TreasureValue.Clear(self);
        }

        // 【任务】获取任务等级
        public static int GetTaskLevel(this GloryJourneyInfo self, int taskId) => Math.Max(1, GloryJourneyInfo.TaskValue.Get(self, taskId));

        // 【任务】任务是否已经达成
        public static bool IsTaskReceived(this GloryJourneyInfo self, int taskId, int level)
        {
            int oldLevel = self.GetTaskLevel(taskId);
            // A level counts as done once the stored level is past it.
            return oldLevel > level;
        }

        // 【任务】任务达成
        public static void SetTaskLevel(this GloryJourneyInfo self, int taskId, int level) => GloryJourneyInfo.TaskValue.Set(self, taskId, level);

        // 【任务】判断是否可以达成任务
        public static string CanReceiveTask(this GloryJourneyInfo self, int taskId, int level)
        {
            // Checks run in order: config exists, stored level equals the requested one, then the
            // task's condition is met.
            var playTaskClass = GloryJourneyTaskConfigCategory.Instance;
            var taskConfig = playTaskClass.GetTask(taskId, level);
            if (taskConfig == null)
            {
                return "Data_Error";
            }
            var oldLevel = self.GetTaskLevel(taskId);
            if (oldLevel != level)
            {
                return "Data_Error";
            }
            bool isFin = playTaskClass.CanTaskReceive(self.Domain.Player, taskId, level);
            if (!isFin)
            {
                return "Data_Error";
            }
            return null;
        }

        // 【记录】存储过程记录
        public static int GetRecord(this GloryJourneyInfo self, int key) => GloryJourneyInfo.RecordValue.Get(self, key);

        // 【记录】设置过程记录
        public static void SetRecord(this GloryJourneyInfo self, int key, int value) => GloryJourneyInfo.RecordValue.Set(self, key, value);

        // 【记录】累加过程记录
        public static void AddRecord(this GloryJourneyInfo self, int key, int value) => GloryJourneyInfo.RecordValue.Set(self, key, self.GetRecord(key) + value);

        // 【记录】每日清除
        public static void ClearDailyRecords(this GloryJourneyInfo self)
        {
            // Only the record keys that match daily task ids are zeroed; counters such as 20005 or
            // 10000 + diff are left as they are.
            var category = PlayTaskConfigCategory.GetCategory("GloryJourneyTaskConfig");
            if (category == null)
            {
                return;
            }
            var ids = category.GetTaskIds((int)PlayTaskType.DailyTask);
            if (ids != null)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    GloryJourneyInfo.RecordValue.Set(self, ids[i], 0);
                }
            }
        }
        /// <summary>
        /// 实际关卡序号
        /// </summary>
        /// <param name="self"></param>
        /// <param name="diff">难度指数</param>
        /// <param name="no">难度序号</param>
        /// <returns></returns>
        public static int GetLevelNum(this GloryJourneyInfo self, int diff, int no)
        {
            // Fourteen slots per difficulty from node 0 to 13, plus 1: difficulty 2, node 5 gives
            // 34.
            return diff * MaxLevel + no + 1;
        }
        /// <summary>
        /// 获得关卡是否通关
        /// </summary>
        /// <param name="self"></param>
        /// <param name="diff">难度指数</param>
        /// <param name="no">难度序号</param>
        /// <returns></returns>
        public static bool IsFinishLevel(this GloryJourneyInfo self, int diff, int no)
        {
            int num = self.GetLevelNum(diff, no);
            // Any positive stored value means finished.
            return GloryJourneyInfo.FinishValue.Get(self, num) > 0;
        }
        /// <summary>
        /// 设置关卡是否通关
        /// </summary>
        /// <param name="self"></param>
        /// <param name="diff">难度指数</param>
        /// <param name="no">难度序号</param>
        /// <param name="isFinish"></param>
        public static void SetFinisLevel(this GloryJourneyInfo self, int diff, int no, bool isFinish = true)
        {
            int num = self.GetLevelNum(diff, no);
            // isFinish false stores 0, which IsFinishLevel reads as unfinished.
            GloryJourneyInfo.FinishValue.Set(self, num, isFinish ? 1 : 0);
        }
        /// <summary>
        /// 清除所有关卡通关
        /// </summary>
        public static void ClearFinisLevel(this GloryJourneyInfo self)
        {
            GloryJourneyInfo.FinishValue.Clear(self);
        }

        /// <summary>
        /// 获得该关卡的状态
        /// </summary>
        /// <param name="self"></param>
        /// <param name="diff">难度指数</param>
        /// <param name="no">难度序号</param>
        /// <returns></returns>
        public static GloryJourneyState GetState(this GloryJourneyInfo self, int diff, int no)
        {
            // Start, passed, then open checks run in order; the start node always counts as
            // passed.
            if (no == 0)    // 起点
            {
                return GloryJourneyState.Pass;
            }
            // 已经通过的
            if (self.IsFinishLevel(diff, no))
            {
                return GloryJourneyState.Pass;
            }
            // 第一列或前一列同位置已通过
            if (no <= 3 || self.IsFinishLevel(diff, no - ColNum))
            {
                return GloryJourneyState.Open;
            }
            // The end node opens after 10, through the check above, or after 11 or 12; otherwise
            // it can be seen but not entered.
            if (no == GloryJourneyInfoExtension.MaxLevel - 1) // Boss节点解锁
            {
                if (self.IsFinishLevel(diff, no - 1) || self.IsFinishLevel(diff, no - 2))
                {
                    return GloryJourneyState.Open;
                }
                return GloryJourneyState.View;
            }
            // 左右相连
            if (no % ColNum == 1)
            {
                if (self.IsFinishLevel(diff, no + 1))
                {
                    return GloryJourneyState.Open;
                }
            }
            else if (no % ColNum == 2)
            {
                if (self.IsFinishLevel(diff, no - 1) || self.IsFinishLevel(diff, no + 1))
                {
                    return GloryJourneyState.Open;
                }
            }
            else if (no % ColNum == 0)
            {
                if (self.IsFinishLevel(diff, no - 1))
                {
                    return GloryJourneyState.Open;
                }
            }
            return GloryJourneyState.Close;
        }

        // 获得奇袭花费
        public static int GetSneakCost(this GloryJourneyInfo self)
        {
            // Cost grows 50 per sneak used today: 0 used is free, 1 is 100, 2 is 150, and from 5
            // on it stays at 300.
            int times = self.SneakDayTimes;
            if (times <= 0)
            {
                return 0;
            }
            int diamond = 100 + (times -1) * 50;
            if (diamond > 300)
            {
                diamond = 300;
            }
            return diamond;
        }

        // 是否可以奇袭
        public static string CanSneak(this GloryJourneyInfo self, int no)
        {
            // The start and end nodes cannot be sneaked.
            if (no == 0 || IsEndNode(no))
            {
                return "Data_Error";
            }
            if (self.IsFinishLevel(self.Diff, no))
            {
                return "Data_Error";
            }
            var container = self.Domain.GloryJourneyNodeContainer;
            var value = container.GetNode(no);
            if (value == null)
            {
                return "Data_Error";
            }
            // A node can be sneaked only once.
            if (value.IsSneak)
            {
                return "GloryJourney_Sneak_Done";
            }
            var times = self.SneakDayTimes;
            // Sneaks per day are limited to 16.
            var remain = Math.Max(0, 16-times);
            if (remain <= 0)
            {
                return "GloryJourney_Sneak_Limit";
            }
            var diamond = self.GetSneakCost();
            // A free sneak skips the diamond check.
            if (diamond > 0 && !self.Domain.CheckDiamond(diamond))
            {
                return "NotEnough_Diamond";
            }
            return null;
        }

        // 剩余挑战次数
        public static int GetChallengeRemain(this GloryJourneyInfo self)
        {
            // Base 16 plus bought minus used; callers treat zero or below as none left.
            int remain = 16 + self.ChallengeBuyTimes - self.ChallengeTimes;
            return remain;
        }

        // 是否可挑战
        public static string CanChallenge(this GloryJourneyInfo self, int no)
        {
            // Checks run in order; only enemy nodes 1..12 that are in the container and open at
            // the current difficulty can be fought, and at least one attempt must be left.
            if (!self.Domain.IsUnlock((int)FunctionType.GloryJourney))
            {
                return "Unlock_Function";
            }
            if (no == 0 || IsEndNode(no))
            {
                return "Data_Error";
            }
            var container = self.Domain.GloryJourneyNodeContainer;
            var value = container.GetNode(no);
            if (value == null)
            {
                return "Data_Error";
            }
            var state = self.GetState(self.Diff, no);
            if (state != GloryJourneyState.Open)
            {
                return "Data_Error";
            }
            var challengeRemain =  self.GetChallengeRemain();
            if (challengeRemain <= 0)
            {
                return "GloryJourney_Challenge_NoTimes";
            }
            return null;
        }

        // 是否通过关卡
        public static bool IsPass(this GloryJourneyInfo self, int diff)
        {
            // A difficulty counts as passed once its end node is reachable (open) or passed.
            var state = self.GetState(diff, GloryJourneyInfoExtension.MaxLevel - 1);
            if (state == GloryJourneyState.Open || state == GloryJourneyState.Pass)
            {
                return true;
            }
            return false;
        }

        // 是否可碾压
        public static string CanCrush(this GloryJourneyInfo self)
        {
            // No crush once the player is on the last difficulty with its end node reachable.
            if (self.Diff >= MaxDiff && self.IsPass(MaxDiff))
            {
                return "Data_Error";
            }
            var message = self.CheckCrushCond();
            return message;
        }

        public static string CheckCrushCond(this GloryJourneyInfo self)
        {
            if (!self.Domain.IsUnlock((int)FunctionType.GloryJourney))
            {
                return "Unlock_Function";
            }
            // Needs PassMax from MovePos, the crush power threshold, and a level of at least 125.
            if (!self.PassMax || self.Domain.MaxPower < CommonConfig.GloryJourney_CurshPower ||
                self.Domain.Level < 125)
            {
                return "GloryJourney_Crush_Cond";
            }
            return null;
        }

        // 是否可以快速挑战
        public static string CanQuick(this GloryJourneyInfo self)
        {
            // Three stored quick credits are needed; success returns string.Empty, which callers
            // check with IsNullOrEmpty.
            if (self.GetQuickCount() < 3)
            {
                return "GloryJourney_CantQuick";
            }
            return string.Empty;
        }

        /// <summary>
        /// 指定难度指定节点奖励
        /// </summary>
        /// <param name="self"></param>
        /// <param name="diff">难度</param>
        /// <param name="no">节点序号</param>
        /// <returns></returns>
        public static List<BonusInfo> GetNodeReward(this GloryJourneyInfo self, int diff, int no)
        {
            // The start node and anything at 14 or above have no reward.
            if (no <= 0 || no >= MaxLevel)
            {
                return null;
            }
            // 获取对应关卡配置
            int level = (no - 1) / ColNum + 1;
            // Reward key is difficulty * 10 + column; the end node 13 falls in column 5, so
            // difficulty 2 gives 25.
            int rewardNo =  diff * 10 + level;
            var reward = GloryJourneyRewardConfigCategory.Instance.Get(rewardNo);
            if (reward == null)
            {
                Log.Error($"[GloryJourneyRewardConfig] 不存在指定的奖励： {rewardNo}");
                return null;
            }
            var rewards = reward.GetBonusInfos();
            if (rewards == null)
            {
                rewards = new List<BonusInfo>();
            }

            // boss节点不额外发放霸权值
            if (!IsEndNode(no))
            {
                // 加获得霸权值,每场胜利都必定获得
                var cloneRewards = rewards;
                rewards = new List<BonusInfo>();
                rewards.AddRange(cloneRewards);
                int matchNo = diff * 10 + level;
                var matchConfig = GloryJourneyMatchConfigCategory.Instance.Get(matchNo);
                if (matchConfig != null)
                {
                    int hz = 1274; // 霸权值
                    long power = self.Power;
                    var minPower = power * matchConfig.Start / 100;
                    var maxPower = power * matchConfig.End / 100 - 1;
                    // Uses the midpoint of the node's power band: with Power 1,000,000, Start 80
                    // and End 100 it is (800,000 + 999,999) / 2 = 899,999.
                    power = (minPower + maxPower) / 2;
                    var hzFun = CommonConfig.GloryJourney_LevelRewardFun;
                    // With thresholds a, b, c from the config, the amount is mid / b below a,
                    // otherwise a / b + (mid - a) / c, and at least 10; a config with fewer than
                    // three values adds nothing.
                    if (hzFun.Length >= 3)
                    {
                        long hz2 = 0;
                        if (power < hzFun[0])
                        {
                            hz2 = power / hzFun[1];
                        }
                        else
                        {
                            hz2 = hzFun[0] / hzFun[1] + (power - hzFun[0]) / hzFun[2];
                        }
                        hz2 = Math.Max(10, hz2);
                        rewards.Add(BonusInfo.Build(hz, MathUtil.Long2Int(hz2), 0));
                    }
                }
            }
            return rewards;
        }
        // 是否相邻
        public static bool IsNear(int a, int b)
        {
            // Adjacency for 3-row columns: the start touches 1..3, the end touches 10..13,
            // same-row nodes one column apart touch, and rows 1-2 and 2-3 touch within a column.
            if (a == b)
            {
                return true;
            }
            bool ret = false;
            if (a == 0)
            {
                ret = b <= 3;
            }
            else if (a == 13)
            {
                // b from 10 to 13 passes, since a - b is then at most 3.
                ret = a - b <= 3;
            }
            else if ((a - 1) / 3 == 0 && b == 0)
            {
                ret = true;
            }
            else if ((a - 1) / 3 == 3 && b == 13)
            {
                ret = true;
            }
            else if (Math.Abs(a - b) == 3)
            {
                ret = true;
            }
            else if (a % 3 == 1)
            {
                ret = b == a + 1;
            }
            else if (a % 3 == 0)
            {
                ret = b == a - 1;
            }
            else if (a % 3 == 2)
            {
                ret = Math.Abs(a - b) == 1;
            }
            return ret;
        }
    }
}
