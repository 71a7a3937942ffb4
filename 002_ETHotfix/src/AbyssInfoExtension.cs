/*
 * Runs an extension-method mode on AbyssInfo in which the player climbs up to twelve levels. Each
 * level offers three enemy nodes. Each node is either a real player's defence team, picked by
 * power band from zone rankings, or a robot scaled from the player's own strongest team. InitData,
 * RefreshNodes and InitNodes build those nodes into MatchTeamComponent entries. The CMD_ABYSS_*
 * handlers then check client requests against the stored level, team indexes and battle seed
 * before they award score, stars, spells, attributes and boxes. Score is capped per month by a cap
 * that grows each week, and the surplus waits in ExtraScore.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static class AbyssInfoExtension
    {
		/// <summary>
		/// Number of enemy nodes built per level; the node number `no` runs from 1 to this value
		/// everywhere in the class.
		/// </summary>
		public const int RoleNum = 3;
		/// <summary>
		/// InitNodes builds nothing for a level above this, and level boxes are counted as MaxLevel
		/// / 3, which gives 4.
		/// </summary>
		public const int MaxLevel = 12;
		/// <summary>
		/// Offset added to a chosen spell select id before it goes into SpellList.
		/// </summary>
		public const int SpanStart = 104300;

		// 初始化
		public static async ETTask InitData(this AbyssInfo self)
		{
			self.ChallengeTimes = 0;
			self.RefreshTimes = 0;
			self.LoadLevel = 0;
			// A positive RandomId and Power are what CMD_ABYSS_INIT checks to decide whether this
			// data has already been initialised.
			self.RandomId = IdGenerater.GenerateId();
			self.Power = self.Domain.MaxPower;
			self.PowerTeamIndex = "Abyss_" + self.Domain.Guid;

			// Power must be set before this call. The resulting team is registered under
			// PowerTeamIndex before RefreshLevel, because InitNode reads it as the template for
			// every robot enemy.
			DData powerTeam = await self.Domain.Player.GetPlayerBattleTeam(self.Power);
			MatchTeamComponent.Instance.AddOrReplace(powerTeam, self.PowerTeamIndex);

			self.Star = 0;
			self.AttrList = null;
			self.SpellList = null;
			self.LevelBoxList = null;
			self.Spell = 0;
			self.BattleScore = 0;
			self.SpellCount = 0;
			self.ClearStarBoxRec();
			self.ClearLevelBoxRec();

			await self.RefreshLevel(isInit: true);
		}

		// 时间更新
		public static void UpdateWeekly(this AbyssInfo self)
		{
			// The cap from GetScoreUpper rises each week, so AddScore(0) moves any banked
			// ExtraScore into Score up to the new cap. It is started without being awaited.
			if (self.ExtraScore <= 0)
            {
				return;
            }

			AddScore(self, 0).Coroutine();
		}

		public static async ETTask AddScore(this AbyssInfo self, int value)
		{
			// Score never passes the cap. Example: with an upper of 80000, Score 79000, ExtraScore
			// 500 and value 1000, addEx is 1500 and addV is 1000. Score becomes 80000 and
			// ExtraScore becomes 500.
			long upper = self.GetScoreUpper();
			if (self.Score >= upper)
            {
				// At or above the cap, the whole value is banked for later weeks.
				self.ExtraScore += value;
				return;
            }

			long addEx = value + self.ExtraScore;
			long addV = Math.Min(upper - self.Score, addEx);
			self.ExtraScore = addEx - addV;
			if (addV > 0)
            {
				self.Score += addV;
				// Rankings are updated only when Score actually changed.
				await Api.Rank.TryInsertAsync(31, self.Domain.Guid, self.Score);
				await Api.Rank.TryInsertAsync(1012, self.Domain.Guid, self.Score);
			}
		}

		public static async ETTask RefreshLevel(this AbyssInfo self, bool isInit)
        {
			// A fresh run starts at level 1; otherwise this moves one level up and forces a
			// rebuild of its nodes.
			self.Level = isInit ? 1: self.Level + 1;
			
			await self.RefreshNodes(isForce:true);
		}

		public static async ETTask RefreshNodes(this AbyssInfo self, bool isForce)
        {
			// Emptying all three indexes makes ExistTeam false for every node, so InitNodes
			// rebuilds all of them.
			self.ClearTeams();

			await self.InitNodes(self.Level, isForce);
        }

		public static void ClearTeams(this AbyssInfo self)
        {
			MatchTeamComponent.Instance.Remove(self.TeamIndex1);
			MatchTeamComponent.Instance.Remove(self.TeamIndex2);
			MatchTeamComponent.Instance.Remove(self.TeamIndex3);
			self.TeamIndex1 = string.Empty;
			self.TeamIndex2 = string.Empty;
			self.TeamIndex3 = string.Empty;
		}

		/// <summary>
		/// Builds only the nodes whose team is missing. LoadLevel is set only after the loop, so a
		/// call for a level above MaxLevel leaves it unchanged.
		/// </summary>
		public static async ETTask InitNodes(this AbyssInfo self, int targetLevel, bool isForce = false)
        {
			// 已经加载
			if (!isForce && self.LoadLevel == targetLevel)
            {
				return;
            }

			if (targetLevel > AbyssInfoExtension.MaxLevel)
            {
				return;
            }

			long power = self.Power;
			// Each node reads its config by key targetLevel * 10 + no, so level 3 node 2 uses 32.
			// Example: with power 10000, Start 90 and End 110, the search band is 9000 to 10999.
			// The band's upper bound becomes diffPower, and the found record's score, if any,
			// replaces stdPower.
			for(int no = 1; no <= RoleNum; ++no)
            {
				if (!self.ExistTeam(no))
                {
					RankRecord record = null;
					long diffPower = power;
					Fix64 percent = Fix64.one;

					// 获取匹配对象
					int conKey = targetLevel * 10 + no;
					AbyssMatchConfig config = AbyssMatchConfigCategory.Instance.Get(conKey);
					if (config != null)
					{
						long min = power * config.Start / 100;
						long max = power * config.End / 100 - 1;
						percent = Fix64.New(config.End) / Fix64.hundred;
						diffPower = max;
						record = await PlayerComponent.Instance.QueryZonePlayerByPower(min, max, self.Domain.Guid);
					}

					// 比较玩家阵容战力
					long stdPower = diffPower;
					if(record != null)
                    {
						stdPower = record.Score;
					}

					// 初始化节点
					await self.InitNode(no, diffPower, stdPower, record, percent);
				}
            }

			self.LoadLevel = targetLevel;
		}

		// 初始化节点
		public static async ETTask InitNode(this AbyssInfo self, int no, long stdPower, long power, RankRecord record, Fix64 percent)
        {
			// This is the player's own strongest team saved by InitData; it is the template for a
			// robot.
			DData powerTeam = MatchTeamComponent.Instance.GetTeam(self.PowerTeamIndex);
			string key = $"teamIndex{no}";

			// 获取真人防守阵容
			if (record != null && record.Guid != self.Domain.Guid)
            {
				long actorId = RadixHelper.UID(record.Guid);
				DData team = await Api.Player.GetTeamAsync(actorId, TeamType.PvE);
				if (team != null)
                {
					long teamPower = TeamData.GetTempTeamPower(team);
					long deltaPower = Math.Abs(teamPower - power);
					if (deltaPower <= power * 0.15)
                    {
						team.SetLong("ActorId", actorId);
						team.SetLong("power", teamPower);
						MatchTeamEntity je = MatchTeamComponent.Instance.Add(team);
						je.Power = teamPower;
						je.ActorId = actorId;
						// The match entity index is stored under teamIndex1..3, which GetTeamIndex
						// and ClearTeams read back.
						self.SetString(key, je.Index);
						return;
                    }
                }
            }

			// 创建机器人敌人
			{
				long actorId = IdGenerater.GenerateId();
				DData team = TeamData.CreateRefRobotTeam(actorId, powerTeam, Fix64.zero);
				// Adds a small random per-mille offset. Example: with stdPower 10000 and a draw of
				// 12, the target is 10120. GetTempTeamPower2Target then gives the robot team a
				// power aimed at that target.
				long targetPower = stdPower + (long)(stdPower * RandomX.I.Next(-10, 15) / 1000.0f);
				long teamPower = TeamData.GetTempTeamPower2Target(team, targetPower);
				team.SetLong("ActorId", actorId);
				team.SetLong("power", teamPower);
				team.SetBoolean("IsRobot", true);

				MatchTeamEntity je = MatchTeamComponent.Instance.Add(team);
				je.Power = teamPower;
				je.IsRobot = true;
				self.SetString(key, je.Index);
			}
		}

		// 获取匹配节点
		public static List<DData> GetMatchTeams(this AbyssInfo self)
        {
			// Collects the three node indexes in node order and resolves them to their teams.
			List<string> indexList = new List<string>();
			for (int no = 1; no <= RoleNum; ++no)
			{
				string indexKey = self.GetTeamIndex(no);
				indexList.Add(indexKey);
			}
			List<DData> teamList = MatchTeamComponent.Instance.GetTeams(indexList);
			return teamList;
		}

		public static void RefreshSelect(this AbyssInfo self)
        {
			// A spell offer happens only while fewer than five have been offered and a draw from
			// Next(100) comes out below 60; otherwise attributes are offered.
			bool isSpell = true;
			if (self.SpellCount >= 5)
            {
				isSpell = false;
			}
            else if(RandomX.I.Next(100) >= 60)
            {
				isSpell = false;
			}
			self.IsSpell = isSpell;
			self.SelectList = new List<int>();

			int[] selects = new int[RoleNum];
			if (isSpell)
            {
				self.SpellCount++;

				// 魔法选择
				bool isBuff1Hurt2 = RandomX.I.Next(2) == 0;
				List<int> bufflist = new List<int>();
				List<int> hurtlist = new List<int>();
				List<int> weightlist = new List<int>();
				List<int> weightlist2 = new List<int>();
				foreach (var config in AbyssSpellConfigCategory.Instance.GetAll())
                {
					if (config.IsDisable)
                    {
						continue;
                    }
					if (config.IsBuff)
                    {
						bufflist.Add(config.Id);
						weightlist.Add(config.Weight);
					}
                    else
                    {
						hurtlist.Add(config.Id);
						weightlist2.Add(config.Weight);
					}
				}

				int index = 0;
				if (isBuff1Hurt2)
				{
					index = RandomX.I.Select(weightlist);
					selects[0] = bufflist[index];
					weightlist.RemoveAt(index);
					bufflist.RemoveAt(index);
				}
				else
				{
					index = RandomX.I.Select(weightlist2);
					selects[0] = hurtlist[index];
					weightlist2.RemoveAt(index);
					hurtlist.RemoveAt(index);
				}

				int idx2 = RandomX.I.Next(2) == 0 ? 1 : 2;
				index = RandomX.I.Select(weightlist);
				selects[idx2] = bufflist[index];

				index = RandomX.I.Select(weightlist2);
				selects[3 - idx2] = hurtlist[index];
				self.SelectList.AddRange(selects);
				return;
			}

			selects = new int[RoleNum];
			Dictionary<int, int> countDict = new Dictionary<int, int>();
			if (self.AttrList != null)
			{
				// Each attribute is stored as job * 100 + base id, so 305 is counted under key 105
				// (id 5, job part above zero). A job part of 0 is counted under the bare id.
				for (int i = 0; i < self.AttrList.Count; i++)
				{
					int attr = self.AttrList[i];
					int id = attr % 100;
					int attrv = attr / 100;
					if (attrv > 0)
					{
						id += 100;
					}
					if (!countDict.ContainsKey(id))
					{
						countDict[id] = 0;
					}
					countDict[id]++;
				}
			}

			// 属性选择
			List<int> list = new List<int>();
			List<int> list2 = new List<int>();
			List<int> weightlist3 = new List<int>();
			List<int> weightlist4 = new List<int>();
			foreach (var config in AbyssAttrConfigCategory.Instance.GetAll())
			{
				// 根据已选属性设置
				int weight = config.Weight;
				// A config already picked more than once gets its weight raised by half. Example:
				// 40 becomes 60.
				if (countDict.ContainsKey(config.Id) && countDict[config.Id] > 1)
				{
					weight = (int)(weight * 1.5f);
				}

				if (config.IsAll)
				{
					list.Add(config.Id);
					weightlist3.Add(weight);
				}
				else
				{
					list2.Add(config.Id);
					weightlist4.Add(weight);
				}
			}

			// The middle slot always holds an attribute that applies to all; the job-specific
			// attributes fill slots 0 and 2 in a random order.
			int idx = RandomX.I.Next(2) == 0 ? 0 : 2;
			int c = RandomX.I.Select(weightlist3);
			selects[1] = list[c];
			var team = self.Domain.GetTeam(TeamType.PvE);
			UnitEns guardEns = team?.GetFirstGuard();
			int tx = 0;
			if(guardEns != null)
            {
				// The job is taken from the first guard of the PvE team, or drawn at random when
				// there is none. It replaces the hundreds part of the config id. Example: id 103
				// with tx 2 gives 203.
				tx = (int)guardEns.Config().UnitJob;
			}
			else
            {
				tx = RandomX.I.Next(5) + 1;
			}
			c = RandomX.I.Select(weightlist4);
			selects[idx] = list2[c] - 100 + tx * 100;

			int tx2 = RandomX.I.Next(5) + 1;
			// Makes the second job differ from tx when they match, wrapping 6 to 1. Example: tx 5
			// and tx2 5 give 6, then 0, then 1.
			if(tx2 == tx)
            {
				tx2 += 1;
				tx2 %= 6;
				if(tx2 == 0)
                {
					++tx2;
				}
            }
			c = RandomX.I.Select(weightlist4);
			selects[2 - idx] = list2[c] - 100 + tx2 * 100;
			self.SelectList.AddRange(selects);
		}

		public static DData GetMatchResult(this AbyssInfo self)
        {
			DData data = new DData();
			data.Set("teams", self.GetMatchTeams());
			return data;
		}

		// 命令
		public static async ETTask<DData> CMD_ABYSS_INIT(this AbyssInfo self, Player player, DData args)
        {
			bool isUpdate = true;
			// There are three outcomes: a full reinit when there is no run yet; a forced node
			// rebuild after a win has raised Level past LoadLevel or after any node index was
			// emptied; or a plain success with no team data when everything is already loaded.
			if (self.RandomId <= 0 || self.Power <= 0)
			{
				await self.InitData();
			}
			else if (self.LoadLevel < self.Level || string.IsNullOrEmpty(self.TeamIndex1) 
				|| string.IsNullOrEmpty(self.TeamIndex2) || string.IsNullOrEmpty(self.TeamIndex3))
			{
				await self.InitNodes(self.Level, isForce:true);
			}
			else
			{
				isUpdate = false;
			}

			if (isUpdate)
			{
				return self.GetMatchResult();
			}

			return ResponseUtil.Success;
		}

		/// <summary>
		/// 开始战斗
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_START(this AbyssInfo self, Player player, DData args)
        {
			if (!player.IsUnlock(135))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			int level = args.QueryInt("level");
			int no = args.QueryInt("no");
			// The client's level and node must match a node that currently exists.
			if (level != self.Level || self.GetTeamDb(no) == null)
            {
				return ResponseUtil.CommonError("Data_Error");
			}

			long seed = IdGenerater.GenerateId();
			// Registers the battle under a new seed. CMD_ABYSS_JUMP requires the client to send
			// back the same seed.
			player.AddBattle(BattleType.Abyss, seed, TeamType.PvE, true);

			return new DData("seed", seed);
		}

		/// <summary>
		/// 跳过战斗
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_JUMP(this AbyssInfo self, Player player, DData args)
        {
			if (!player.IsUnlock(135))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			int no = args.QueryInt("no");
			if (self.GetTeamDb(no) == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			long seed = args.QueryLong("seed");
			BattleType battleType = BattleType.Abyss;
			if (seed != player.GetBattleSeed(battleType))
            {
				return ResponseUtil.CommonError("Battle_NotMatch");
			}

			DData response = new DData();
			DData error = await BattleHelper.StartJumpBattle(battleType, player, args, response);
			if (error != null)
            {
				return error;
			}
			return response;
		}

		/// <summary>
		/// 挑战结算
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_BALANCE(this AbyssInfo self, Player player, DData args)
        {
			bool isWin = args.QueryBoolean("isWin");
			int level = args.QueryInt("level");
			int no = args.QueryInt("no");
			BattleType battleType = BattleType.Abyss;

			if (level != self.Level)
            {
				return player.CommonError(battleType, "Battle_NotMatch");
			}

			// Guards the range of `no` before it is used for stars and team lookup.
			if (no < 1 || no > RoleNum || self.GetTeamDb(no) == null)
            {
				return player.CommonError(battleType, "Data_Error");
			}

			bool isJump = args.QueryBoolean("isJump");
			// A skipped battle reuses the stored battle record; otherwise the battle is checked by
			// QueryBattleAuto. A failed check returns its error.
			DData battleDb = isJump ? player.GetBattleDb(battleType): null;
			if (battleDb == null)
            {
				DData jumpDb = await BattleHelper.QueryBattleAuto(battleType, player, args, BattleCheckKind.Default);
				battleDb = jumpDb;
				if (battleDb != null && !ErrType.IsSuccess(battleDb))
				{
					return player.CommonError(battleType, battleDb);
				}
			}

			// 战斗结果不匹配
			if (battleDb != null && battleDb.QueryBoolean("iswin") != isWin)
			{
				return player.CommonError(battleType, "Battle_NotMatch");
			}
			// The battle record is cleared on both a win and a loss once the result has been
			// accepted.
			player.RemoveBattle(battleType);

			DData response = new DData();
			if (isWin)
            {
				// 战力换得分
				DData db = player.AbyssInfo.GetTeamDb(no);
				long power = db?.QueryLong("power") ?? 0;
				// Score scales with the beaten node's power relative to the player's base Power.
				// Example: power 12000, Power 10000 and a multiple of 100 give 120.
				int score = ((power * 1f / self.Power) * CommonConfig.Abyss_ScoreMultiple).int_value;
				response.SetInt("score", score);

				self.BattleScore += score;
				await self.AddScore(score);

				if (self.Spell > 0)
                {
					// The spell that was armed is spent on a win. The list is assigned back to the
					// property so its setter runs with the changed list.
					List<int> spellList = self.SpellList;
					if (spellList != null)
					{
						spellList.Remove(self.Spell);
						self.SpellList = spellList;
					}
					self.Spell = 0;
				}

				// Harder nodes give more stars: node 3 adds 3.
				self.Star += no;

				// 刷新层节点选择
                if (self.Level % 3 != 0)
                {
					self.RefreshSelect();
				}

				// 通关一层
				self.Level++;
				// The nodes are cleared but not rebuilt here; the next CMD_ABYSS_INIT sees
				// LoadLevel below Level and builds them.
				self.ClearTeams();

				int[] rewards = CommonConfig.Abyss_BattleReward;
				// The reward arrays hold pairs of item id and count.
				for(int i=0;i<rewards.Length; i+=2)
                {
					player.GiveBonus(rewards[i], rewards[i + 1], "深渊裂隙");
				}
			}

			DData bonusData = player.Role.ExportBonus();
			response.Set("bonus", bonusData);
			response.Set("isWin", isWin);
			return response;
		}
		
		/// <summary>
		/// 领取层奖励
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_LEVELBOX(this AbyssInfo self, Player player, DData args)
        {
			if (!self.ExistLevelBoxRec())
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (self.LevelBoxList == null)
			{
				self.LevelBoxList = new List<byte>();
			}

			// Level - 1 is the number of cleared levels, and box n needs 3n of them. Example: at
			// Level 8, with 7 cleared, boxes 1 and 2 are granted and the loop stops at box 3.
			// Boxes are handled in order, so a later box is never granted before an earlier unmet
			// one.
			int currentLevel = self.Level - 1;
			int num = self.GetLevelBoxNum();
			for (int no = 1; no <= num; ++no)
            {
				if (!self.IsLevelBoxReceived(no))
                {
					int level = no * 3;
					if (currentLevel < level)
                    {
						break;
					}

					self.SetLevelBoxReceived(no);
					// One of two reward tables is drawn per box, and the draw is recorded in
					// LevelBoxList.
					int prize = RandomX.I.Next(2);
					self.LevelBoxList.Add((byte)prize);
					int[] rewards = prize == 0 ? CommonConfig.Abyss_LevelBoxReward : CommonConfig.Abyss_LevelBoxReward2;
					for (int i = 0; i < rewards.Length; i += 2)
					{
						player.GiveBonus(rewards[i], rewards[i + 1], "深渊裂隙");
					}
				}
            }

			self.LevelBoxList = self.LevelBoxList;
			DData response = new DData();
			DData bonusData = player.Role.ExportBonus();
			response.Set("bonus", bonusData);
			return response;
		}

		/// <summary>
		/// 法术使用
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_SPELL_USE(this AbyssInfo self, Player player, DData args)
        {
			if (self.SpellList == null || self.SpellList.Count <= 0)
            {
				return ResponseUtil.CommonError("Data_Error");
			}

			int sp = args.QueryInt("spellId");
			bool valid = false;
			for(int i = 0; i < self.SpellList.Count; i++)
            {
				if(self.SpellList[i] == sp)
                {
					valid = true;
					break;
                }
            }
			if (!valid)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// Sending the armed spell again disarms it; any other owned spell replaces it.
			if (self.Spell == sp)
            {
				self.Spell = 0;
			}
			else
            {
				self.Spell = sp;
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 重置
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_RESET(this AbyssInfo self, Player player, DData args)
		{
			// Allowed once between daily resets, since UpdateDaily zeroes ResetTimes.
			if (self.ResetTimes > 0)
            {
				return ResponseUtil.CommonError("Abyss_Reset_NoTimes");
			}
			self.ResetTimes++;

			await self.InitData();
			return self.GetMatchResult();
		}

		/// <summary>
		/// 刷新
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_REFRESH(this AbyssInfo self, Player player, DData args)
        {
			// An init request rebuilds only missing or unloaded nodes and costs no refresh.
			// Otherwise up to six forced refreshes are allowed; within this class only InitData
			// zeroes the count.
			bool isInit = args?.QueryBoolean("init") ?? false;
			if (isInit)
            {
				await self.InitNodes(self.Level);
				return self.GetMatchResult();
			}

			if (self.RefreshTimes >= 6)
			{
				return ResponseUtil.CommonError("Abyss_Refresh_NoTimes");
			}
			self.RefreshTimes++;

			await self.RefreshNodes(isForce: true);
			return self.GetMatchResult();
		}

		/// <summary>
		/// 选择
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_SELECT(this AbyssInfo self,
			Player player, DData args)
		{
			if (self.SelectList == null || self.SelectList.Count <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			int no = args.QueryInt("no");
			// `no` here is a 0-based index into SelectList.
			if (no < 0 || no >= self.SelectList.Count)
            {
				return ResponseUtil.CommonError("Data_Error");
			}
			int selectId = self.SelectList[no];
			if (self.IsSpell)
            {
				if (self.SpellList == null)
                {
					self.SpellList = new List<int>();
				}
				self.SpellList.Add(SpanStart + selectId);
				self.SpellList = self.SpellList;
			}
			else
            {
				if(self.AttrList == null)
                {
					self.AttrList = new List<int>();
				}
				self.AttrList.Add(selectId);
				self.AttrList = self.AttrList;
			}
			// The offer is cleared so that only one choice can be made from it.
			self.SelectList = null;
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 领取星奖励
		/// </summary>
		public static async ETTask<DData> CMD_ABYSS_OPENSTAR(this AbyssInfo self, Player player, DData args)
        {
			int num = AbyssStarBoxConfigCategory.Instance.Count;
			bool haveEvent = false;
			// Boxes are checked in config order and the loop stops at the first unreceived box
			// whose star threshold is not yet met. Without a grant, no bonus data is exported.
			for(int no = 1; no <= num; ++no)
            {
				if (!self.IsStarBoxReceived(no))
                {
					AbyssStarBoxConfig config = AbyssStarBoxConfigCategory.Instance.Get(no);
					if (self.Star < config.Star)
					{
						break;
					}

					self.SetStarBoxReceived(no);
					player.GiveBonus(config.GetBonusInfos(), "深渊裂隙");
					haveEvent = true;
				}
			}
			if(!haveEvent)
            {
				return ResponseUtil.Success;
			}

			DData response = new DData();
			DData bonusData = player.Role.ExportBonus();
			response.Set("bonus", bonusData);
			return response;
		}

		// 日重置
		public static void UpdateDaily(this AbyssInfo self)
		{
			self.ResetTimes = 0;
		}

		// 月重置
		public static void UpdateMonth(this AbyssInfo self)
		{
			self.Score = 0;
			self.ExtraScore = 0;
		}

		public static long GetScoreUpper(this AbyssInfo self)
		{
			long upper = 65000;
			int week = TimeUtil.GetWeekInMonth();
			if (week > 1)
            {
				// Example: in week 3 the cap is 65000 + 15000 * 2 = 95000.
				upper += 15000 * (week - 1);
			}
			return upper;
		}

		// 获取是否领取
		public static bool IsStarBoxReceived(this AbyssInfo self, int no)
        {
			return AbyssInfo.StarBoxValue.Get(self, no) > 0;
		}

		public static void SetStarBoxReceived(this AbyssInfo self, int no)
        {
			AbyssInfo.StarBoxValue.Set(self, no, 1);
		}

		public static void ClearStarBoxRec(this AbyssInfo self)
        {
			AbyssInfo.StarBoxValue.Clear(self);
		}

		/// <summary>
		/// Uses the same scan as CMD_ABYSS_OPENSTAR but marks nothing.
		/// </summary>
		public static bool ExistStarBoxRec(this AbyssInfo self)
        {
			int num = AbyssStarBoxConfigCategory.Instance.Count;
			for (int no = 1; no <= num; ++no)
            {
				if (!self.IsStarBoxReceived(no))
                {
					AbyssStarBoxConfig config = AbyssStarBoxConfigCategory.Instance.Get(no);
					if (self.Star < config.Star)
					{
						break;
					}
					return true;
				}
            }
			return false;
		}

		// 获取是否领取
		public static bool IsLevelBoxReceived(this AbyssInfo self, int no)
		{
			return AbyssInfo.LevelBoxValue.Get(self, no) > 0;
		}

		public static void SetLevelBoxReceived(this AbyssInfo self, int no)
		{
			AbyssInfo.LevelBoxValue.Set(self, no, 1);
		}

		public static void ClearLevelBoxRec(this AbyssInfo self)
		{
			AbyssInfo.LevelBoxValue.Clear(self);
		}

		// 获取层奖励次数
		public static int GetLevelBoxNum(this AbyssInfo self)
		{
			return MaxLevel / 3;
		}

		// 是否存在可领取的层奖励
		public static bool ExistLevelBoxRec(this AbyssInfo self)
        {
			// Uses the same scan as CMD_ABYSS_LEVELBOX but grants nothing; CMD_ABYSS_LEVELBOX uses
			// it as a guard.
			int currentLevel = self.Level - 1;
			int num = self.GetLevelBoxNum();
			for (int no = 1; no <= num; ++no)
			{
				if (!self.IsLevelBoxReceived(no))
				{
					int level = no * 3;
					if (currentLevel < level)
					{
						break;
					}
					return true;
				}
			}
			return false;
		}

		public static bool ExistTeam(this AbyssInfo self, int no)
        {
			DData team = self.GetRealTeam(no);
			// A team object with no entries counts as missing.
			return team != null && team.Count > 0;
		}

		// 获取XX队伍
		public static DData GetRealTeam(this AbyssInfo self, int no)
		{
			DData team = null;
			string indexKey = self.GetTeamIndex(no);
			team = MatchTeamComponent.Instance.GetTeam(indexKey);
			return team;
		}

		public static DData GetTeamDb(this AbyssInfo self, int no)
        {
			DData realTeam = self.GetRealTeam(no);
			if(realTeam == null || realTeam.Count <= 0)
            {
				return null;
            }
			// IsRobot is set on the new DData, not on the team stored in MatchTeamComponent, and
			// it is set even for a real player's team.
			DData team = new DData();
			DDataHelper.CopyEx(team, realTeam);
			team.SetBoolean("IsRobot", true);
			return team;
		}

		public static BattleTeamData CreateBattleTeam(this AbyssInfo self, int no)
        {
			DData teamDb = self.GetTeamDb(no);
			if (teamDb == null)
            {
				return null;
			}
			// Returns null when node `no` has no team.
			BattleTeamData team = TeamData.CreateTempTeam(teamDb);
			return team;
		}
	}
}
