/*
 * Runs a best-of-three destiny arena challenge. After the unlock and activity-state checks, the
 * enemy team cached on the player and its seed are validated, and the zone server approves the
 * challenge with BATTLE_CHECK. Three fights are then simulated in shuffled team order, a challenge
 * is consumed, and BATTLE_BALANCE reports the result. If anything fails between these two zone
 * calls, ReleaseDestinyArenaBattleLock sends a cancelling balance instead. Finally rank bonuses
 * are granted, and battle records are logged for the attacker and, when the enemy is a real
 * player, for the defender.
 */
using System.Collections.Generic;
using ETModel;
using static ETHotfix.Api;

namespace ETHotfix
{
	public class CMD_DESTINYARENA_STARTBATTLE : LegionCommand
	{
		public override ushort GetMsgID() => 9452;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");

			BattleType battleType = BattleType.ZoneDestinyArena;
			Player player = role.Player;

			string enemy = args.QueryString("enemy");
			int myRank = args.QueryInt("myRank");
			int enemyRank = args.QueryInt("enemyRank");
			bool isSuppress = args.QueryBoolean("suppress");

			DestinyArenaComponent comp = SingleComponent<DestinyArenaComponent>.Instance;
			int state = comp.Timer.State;
			// These timer states reject the challenge outright; daily settlement states are
			// checked separately below.
			switch (state)
			{
				case 0:
				case 4:
				case 5:
				case 7:
					return ResponseUtil.CommonError("NotOpen");
			}
			// During daily settlement, only suppress challenges may start.
			if (!isSuppress && DestinyArenaState.IsDailySettlement(state)) return ResponseUtil.CommonError("NotOpen");

			// The enemy lineup must already be cached for this battle type; without it the battle
			// is treated as expired.
			DData enemyTeam = player.GetBattleEnemy(battleType);
			if (enemyTeam == null) return player.CommonError(battleType, "Battle_Data_Expired");

			long seed = args.QueryLong("seed");
			// A seed of 0 or less skips this match. A positive seed must equal the cached one, so
			// a stale request is refused before the zone is contacted.
			if (seed > 0 && seed != player.GetBattleSeed(battleType)) return player.CommonError(battleType, "Battle_Data_Expired");

			DData challengeRet = await Zone.SendZone(comp.GetVersion(), IMSGID.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_CHECK, new DData("guid", role.Guid, "enemy", enemy, "myRank", myRank, "enemyRank", enemyRank, "suppress", isSuppress));
			// From here on the zone has accepted the challenge, so every early exit before the
			// real balance sends the cancel balance first.
			if (!ErrType.IsSuccess(challengeRet)) return player.CommonError(battleType, challengeRet);

			DData team1 = player.GetTeamDb(TeamType.DestinyArena1);
			DData team2 = player.GetTeamDb(TeamType.DestinyArena2);
			DData team3 = player.GetTeamDb(TeamType.DestinyArena3);
			if (team1 == null || team2 == null || team3 == null)
			{
				await ReleaseDestinyArenaBattleLock(role.Guid, enemy, myRank, enemyRank, isSuppress);
				return player.CommonError(battleType, "Battle_Data_Expired");
			}

			// The cached enemy must carry all three lineups p1 to p3; if any is missing, the
			// challenge ends.
			DData e1 = enemyTeam.QueryData("p1");
			DData e2 = enemyTeam.QueryData("p2");
			DData e3 = enemyTeam.QueryData("p3");
			if (e1 == null || e2 == null || e3 == null)
			{
				await ReleaseDestinyArenaBattleLock(role.Guid, enemy, myRank, enemyRank, isSuppress);
				return player.CommonError(battleType, "Battle_Data_Expired");
			}

			DData[] myTeams = { team1, team2, team3 };
			// Enemy lineups are wrapped into the team shape only when they lack a team child; own
			// teams from GetTeamDb are passed as they are.
			DData[] enemyTeams = { WrapDestinyArenaBattleTeam(e1), WrapDestinyArenaBattleTeam(e2), WrapDestinyArenaBattleTeam(e3) };

			int winCount = 0;
			DData battleLogs = new DData(3);
			DData battleResults = new DData(3);
			DData battleWins = new DData(3);
			//同seed时两个序列相同，重叠率100%。用独立偏移打乱各自顺序
			long baseSeed = player.GetBattleSeed(battleType);
			// myOrder[i] and enemyOrder[i] pick which lineup each side uses in fight i; both
			// depend only on the cached seed.
			int[] myOrder = GetShuffledOrder(3, baseSeed);
			int[] enemyOrder = GetShuffledOrder(3, baseSeed + 1000);
			for (int i = 0; i < 3; i++)
			{
				// args is reused and overwritten on each pass. Every fight runs with the same
				// baseSeed, and only the lineups change.
				args.Set("team", myTeams[myOrder[i]]);
				args.Set("eteam", enemyTeams[enemyOrder[i]]);
				args.SetLong("seed", baseSeed);
				DData battle = await BattleHelper.QueryBattle(battleType, player, args, BattleCheckKind.Battle);
				// A failed simulation drops the cached battle, cancels the zone check and returns
				// the simulation's error.
				if (!ErrType.IsSuccess(battle))
				{
					player.RemoveBattle(battleType);
					await ReleaseDestinyArenaBattleLock(role.Guid, enemy, myRank, enemyRank, isSuppress);
					return battle;
				}

				DData log = battle.QueryData("logDb");
				DData res = battle.QueryData("resultDb");
				// A missing log counts as a loss.
				bool won = log != null && log.QueryBoolean("iswin");
				if (won) winCount++;
				// Keys p1 to p3 follow fight order, not lineup index; the orders returned below
				// tell which lineups met in each fight.
				string logKey = $"p{i + 1}";
				battleLogs.SetData(logKey, log);
				battleResults.SetData(logKey, res);
				battleWins.SetBoolean(logKey, won);
			}

			// The challenge is charged only after all three fights have simulated, so a failed
			// simulation costs nothing. If no challenge is left, the battle is cancelled with the
			// zone.
			if (!role.TryConsumeDestinyArenaChallenge())
			{
				player.RemoveBattle(battleType);
				await ReleaseDestinyArenaBattleLock(role.Guid, enemy, myRank, enemyRank, isSuppress);
				return ResponseUtil.CommonError("Ladder_Match_AmountEmpty");
			}
			player.RemoveBattle(battleType);

			// Best of three: 2 or 3 wins is a victory. For example, won, lost, won gives winCount
			// 2 and isWin true.
			bool isWin = winCount >= 2;
			battleLogs.SetBoolean("iswin", isWin);
			battleLogs.SetInt("winCount", winCount);

			// Attacker power for the record is the sum of the three own lineups' Power, not the
			// role's MaxPower.
			long myPower = team1.QueryLong("Power") + team2.QueryLong("Power") + team3.QueryLong("Power");

			// This is the real balance, carrying the per-fight logs and the overall win; its reply
			// supplies the rank used for the bonus.
			DData battleEnd = await Zone.SendZone(comp.GetVersion(), IMSGID.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE, new DData("guid", role.Guid, "enemy", enemy, "myRank", myRank, "enemyRank", enemyRank, "suppress", isSuppress, "log", battleLogs, "win", isWin));
			if (!ErrType.IsSuccess(battleEnd)) return battleEnd;

			// Battle details from this server are added onto the zone's reply, which becomes the
			// response.
			battleEnd.SetData("resultDb", battleResults);
			battleEnd.SetData("battleWins", battleWins);
			battleEnd.SetInt("winCount", winCount);
			battleEnd.Set("isWin", isWin);
			battleEnd.Set("suppress", isSuppress);
			// Orders are sent as comma lists; for example, "2,0,1" means fight p1 used own lineup
			// index 2.
			battleEnd.SetString("myOrder", string.Join(",", myOrder));
			battleEnd.SetString("enemyOrder", string.Join(",", enemyOrder));

			// The bonus follows the rank returned by the zone after the balance, not the rank sent
			// in the request.
			List<BonusInfo> bonuses = BuildDestinyArenaBattleBonus(battleEnd.QueryInt("rank"), isWin);
			if (bonuses.Count > 0)
			{
				role.GiveBonus(bonuses, "铁域争锋");
				battleEnd.Set("bonus", role.ExportBonus());
			}

			// The attacker record is a copy of the response plus the opponent fields; its display
			// fields are then copied back onto the response.
			DData battleRecordData = BuildAttackerDestinyArenaBattleRecordData(enemyTeam, battleEnd, enemy, myRank, enemyRank, isWin, winCount, isSuppress);
			FillDestinyArenaBattleResultSummary(battleEnd, battleRecordData);

			//战报
			SendDestinyArenaBattleRecord(role.Guid, battleRecordData, battleRecordData, myPower);

			// Robots get no record; a real defender gets a mirrored copy.
			if (IsRealDestinyArenaDefender(enemy))
			{
				DData defenderRecordData = BuildDefenderDestinyArenaBattleRecordData(role, battleEnd, myRank, enemyRank, isWin, winCount, isSuppress);
				// The defender record's power field holds the attacker role's MaxPower, as set in
				// BuildDefenderDestinyArenaBattleRecordData.
				SendDestinyArenaBattleRecord(enemy, defenderRecordData, defenderRecordData, defenderRecordData.QueryLong("power"));
			}
			return battleEnd;
		}

		/// <summary>
		/// Returns at most one bonus: config.Win or config.Lost of config.Item for the rank band.
		/// No band, no item or a zero amount gives an empty list.
		/// </summary>
		private static List<BonusInfo> BuildDestinyArenaBattleBonus(int rank, bool isWin)
		{
			List<BonusInfo> bonuses = new List<BonusInfo>();
			ZoneDestinyArenaBattleConfig config = GetDestinyArenaBattleBonusConfig(rank);
			if (config == null) return bonuses;

			int amount = isWin ? config.Win : config.Lost;
			if (config.Item > 0 && amount > 0)
			{
				bonuses.Add(BonusInfo.Build(config.Item, amount));
			}
			return bonuses;
		}

		/// <summary>
		/// Finds the first row, in Values order, whose band holds the rank: rank at least Max and
		/// at most Min, with Min 0 meaning no upper limit. Example: Max 11 and Min 50 match ranks
		/// 11 to 50. A rank of 0 or below never matches.
		/// </summary>
		private static ZoneDestinyArenaBattleConfig GetDestinyArenaBattleBonusConfig(int rank)
		{
			if (rank <= 0 || ZoneDestinyArenaBattleConfigCategory.Instance == null) return null;
			foreach (ZoneDestinyArenaBattleConfig config in ZoneDestinyArenaBattleConfigCategory.Instance.Values)
			{
				if (config == null) continue;

				if (rank >= config.Max && (rank <= config.Min || config.Min == 0)) return config;
			}
			return null;
		}

		/// <summary>
		/// Builds the attacker's view of the battle from a copy of the balance reply. A guid
		/// recognised by DestinyArenaConfig, or the literal "robot", marks the opponent as a robot.
		/// </summary>
		private static DData BuildAttackerDestinyArenaBattleRecordData(DData enemyTeam, DData source, string enemy, int myRank, int enemyRank, bool isWin, int winCount, bool isSuppress)
		{
			DData recordData = CopyDestinyArenaBattleRecordData(source);
			FillDestinyArenaOpponentData(recordData, enemyTeam, enemy);
			recordData.SetInt("oldRank", myRank);
			recordData.SetInt("enemyRank", enemyRank);
			recordData.Set("isWin", isWin);
			recordData.SetBoolean("isDefend", false);
			recordData.SetBoolean("isRobot", DestinyArenaConfig.IsDestinyArenaRobotGuid(enemy) || enemy == "robot");
			recordData.SetInt("winCount", winCount);
			recordData.Set("suppress", isSuppress);
			return recordData;
		}

		/// <summary>
		/// Builds the defender's mirror view: ranks, win flag, win count and per-fight wins are
		/// flipped, and the opponent fields describe the attacker.
		/// </summary>
		private static DData BuildDefenderDestinyArenaBattleRecordData(Role role, DData source, int myRank, int enemyRank, bool isWin, int winCount, bool isSuppress)
		{
			DData recordData = CopyDestinyArenaBattleRecordData(source);
			// Ranks swap only when the attacker won a non-suppress battle. For example, attacker
			// 12 beating defender 5 leaves the defender at 12; otherwise the defender keeps 5.
			int defenderRank = isWin && !isSuppress ? myRank : enemyRank;
			recordData.SetInt("rank", defenderRank);
			recordData.SetInt("oldRank", enemyRank);
			recordData.SetInt("enemyRank", myRank);
			recordData.Set("isWin", !isWin);
			recordData.SetBoolean("isDefend", true);
			recordData.SetBoolean("isRobot", false);
			// Assumes three fights: winCount 2 for the attacker becomes 1 for the defender.
			recordData.SetInt("winCount", 3 - winCount);
			recordData.Set("suppress", isSuppress);
			recordData.SetData("battleWins", InvertDestinyArenaBattleWins(source.QueryData("battleWins")));
			recordData.SetString("opponentGuid", role.Guid);
			recordData.SetString("enemy", role.Guid);
			recordData.SetString("enemyName", role.Name);
			recordData.SetString("opponentName", role.Name);
			recordData.SetInt("opponentDist", role.DistId);
			recordData.SetInt("dist", role.DistId);
			recordData.SetInt("icon", role.Icon);
			recordData.SetInt("frame", role.Frame);
			recordData.SetInt("title", role.Title);
			recordData.SetLong("power", role.MaxPower);
			return recordData;
		}

		/// <summary>
		/// Copies the opponent display fields and both ranks from the attacker record onto the
		/// response, so the client sees the same values as the log.
		/// </summary>
		private static void FillDestinyArenaBattleResultSummary(DData result, DData summary)
		{
			result.SetString("enemyName", summary.QueryString("enemyName"));
			result.SetString("opponentName", summary.QueryString("opponentName"));
			result.SetString("opponentGuid", summary.QueryString("opponentGuid"));
			result.SetInt("opponentDist", summary.QueryInt("opponentDist"));
			result.SetInt("icon", summary.QueryInt("icon"));
			result.SetInt("frame", summary.QueryInt("frame"));
			result.SetInt("title", summary.QueryInt("title"));
			result.SetBoolean("isRobot", summary.QueryBoolean("isRobot"));
			result.SetInt("oldRank", summary.QueryInt("oldRank"));
			result.SetInt("enemyRank", summary.QueryInt("enemyRank"));
		}

		/// <summary>
		/// Always returns a new object. A null source yields an empty record; otherwise source is
		/// copied in with CopyDeeply.
		/// </summary>
		private static DData CopyDestinyArenaBattleRecordData(DData source)
		{
			DData recordData = new DData(source?.Count ?? 0);
			if (source != null)
			{
				recordData.CopyDeeply(source, true);
			}
			return recordData;
		}

		/// <summary>
		/// Flips every boolean entry and keeps non-boolean values as they are; null in gives null
		/// out.
		/// </summary>
		private static DData InvertDestinyArenaBattleWins(DData battleWins)
		{
			if (battleWins == null) return null;

			DData inverted = new DData(battleWins.Count);
			foreach (KeyValuePair<string, object> pair in battleWins)
			{
				inverted.Set(pair.Key, pair.Value is bool won ? !won : pair.Value);
			}
			return inverted;
		}

		/// <summary>
		/// Reads each field under its lowercase key first and falls back to the capitalised key, so
		/// either spelling in the cached enemy works. Robots without an icon get the default icon.
		/// </summary>
		private static void FillDestinyArenaOpponentData(DData data, DData opponent, string enemy)
		{
			bool isRobot = DestinyArenaConfig.IsDestinyArenaRobotGuid(enemy) || enemy == "robot";
			string name = opponent.QueryString("name", opponent.QueryString("Name"));
			int icon = opponent.QueryInt("icon", opponent.QueryInt("Icon"));
			if (icon <= 0 && isRobot) icon = 30037;
			int frame = opponent.QueryInt("frame", opponent.QueryInt("Frame"));
			int title = opponent.QueryInt("title", opponent.QueryInt("Title"));
			int dist = opponent.QueryInt("dist", opponent.QueryInt("Dist"));

			data.SetString("opponentGuid", enemy);
			data.SetString("enemy", enemy);
			data.SetString("enemyName", name);
			data.SetString("opponentName", name);
			data.SetInt("opponentDist", dist);
			data.SetInt("dist", dist);
			data.SetInt("icon", icon);
			data.SetInt("frame", frame);
			data.SetInt("title", title);
			data.SetLong("power", opponent.QueryLong("power", opponent.QueryLong("Power")));
		}

		/// <summary>
		/// A defender is real when the guid is non-empty and is neither a configured robot guid nor
		/// the literal "robot".
		/// </summary>
		private static bool IsRealDestinyArenaDefender(string enemy)
		{
			return !string.IsNullOrEmpty(enemy) && !DestinyArenaConfig.IsDestinyArenaRobotGuid(enemy) && enemy != "robot";
		}

		/// <summary>
		/// Writes one "p25" log entry for viewerGuid as a positional array, so the order of values
		/// is the record layout. Each query falls back to an alternative key when the first is
		/// absent.
		/// </summary>
		private static void SendDestinyArenaBattleRecord(string viewerGuid, DData data, object battleRecord, long power)
		{
			LogRecord.Send("p25", viewerGuid, new object[]
			{
				data.QueryString("opponentName", data.QueryString("enemyName")),
				data.QueryInt("rank", data.QueryInt("oldRank")),
				DateMgr.Game.Now,
				data.QueryBoolean("isWin", data.QueryBoolean("iswin")),
				data.QueryString("opponentGuid", data.QueryString("enemy")),
				battleRecord,
				data.QueryBoolean("isRobot"),
				data.QueryBoolean("isDefend"),
				data.QueryInt("opponentDist", data.QueryInt("dist")),
				data.QueryInt("icon"),
				data.QueryInt("frame"),
				data.QueryInt("title"),
				data.QueryInt("oldRank"),
				data.QueryInt("enemyRank"),
				data.QueryInt("winCount"),
				data.QueryData("battleWins"),
				data.QueryBoolean("suppress"),
				power
			});
		}

		/// <summary>
		/// Sends BATTLE_BALANCE with an empty log, win false and cancel true, so the zone can drop
		/// the challenge it approved. Callers await it but ignore the reply.
		/// </summary>
		private static ETTask<DData> ReleaseDestinyArenaBattleLock(string guid, string enemy, int myRank, int enemyRank, bool isSuppress)
		{
			return Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(), IMSGID.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE, new DData("guid", guid, "enemy", enemy, "myRank", myRank, "enemyRank", enemyRank, "suppress", isSuppress, "log", DData.Empty, "win", false, "cancel", true));
		}

		/// <summary>
		/// Returns null for null; otherwise ensures the lineup sits under a team key.
		/// </summary>
		private static DData WrapDestinyArenaBattleTeam(DData team)
		{
			return team == null ? null : (team.QueryData("team") == null ? new DData("team", team) : team);
		}

		/// <summary>
		/// Performs a seeded Fisher–Yates shuffle of 0 to count-1. Each step advances a 64-bit
		/// linear congruential state and uses its upper bits to pick j between 0 and i. For count
		/// 3, two swaps occur (i = 2, then i = 1), and equal seeds always yield equal orders.
		/// </summary>
		private static int[] GetShuffledOrder(int count, long seed)
		{
			var arr = new int[count];
			for (int i = 0; i < count; i++) arr[i] = i;
			long state = seed;
			for (int i = count - 1; i > 0; i--)
			{
				state = state * 6364136223846793005L + 1442695040888963407L;
				int j = (int)(((uint)(state >> 33)) % (uint)(i + 1));
				int tmp = arr[i]; arr[i] = arr[j]; arr[j] = tmp;
			}
			return arr;
		}
	}

}
