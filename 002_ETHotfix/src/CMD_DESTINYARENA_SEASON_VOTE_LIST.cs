/*
 * Lists, for each cup round, the cup entrants this player voted for. The zone server supplies the
 * settled seasons (datas), the current entrant map and the current season version; the player's
 * own picks come from role.DestinyArenaCupInfo. Settled rows are built first. Then rounds 1 to 3
 * that the current season has not settled are filled from local votes, and the entries are sorted
 * by round.
 */
using System.Collections.Generic;
using ETModel;
using static ETHotfix.Api;

namespace ETHotfix
{

	public class CMD_DESTINYARENA_SEASON_VOTE_LIST : LegionCommand
	{
		public override ushort GetMsgID() => 9465;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			DData ret = await Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(), IMSGID.CMD_G2CS_ZONE_DESTINYARENA_SEASON_VOTE_LIST, DData.Empty);
			if (!ErrType.IsSuccess(ret)) return ret;

			DData[] datas = ret.QueryDataArray("datas");
			DData currentMembers = ret.QueryData("currentMembers");
			long currentSeasonVersion = ret.QueryLong("currentSeasonVersion");
			DestinyArenaCupInfo cupInfo = role.DestinyArenaCupInfo;
			var result = new List<DData>(6);
			var coveredRounds = new HashSet<int>();

			//1. 已结算赛季
			if (datas != null)
			{
				foreach (DData row in datas)
				{
					if (row == null) continue;

					int seasonRound = row.QueryInt("round");
					int[] top3 = row.QueryIntArray("top3") ?? System.Array.Empty<int>();
					DData members = row.QueryData("members");
					// Only settled rows from the current season mark their round as covered. A
					// round settled in an older season can therefore also appear below as an
					// unsettled entry.
					bool isCurrentSeason = row.QueryLong("seasonVersion") == currentSeasonVersion;

					int[] votedNos = cupInfo.GetVote(seasonRound);
					// Rounds the player did not vote in are skipped entirely.
					if (votedNos == null || votedNos.Length == 0) continue;

					var noToGuid = new Dictionary<int, string>(votedNos.Length);
					foreach (int no in votedNos)
					{
						if (no <= 0) continue;

						// In settled rows, members maps an entrant number to a data object holding
						// guid; numbers without a guid are dropped here.
						string guid = members?.QueryData(no.ToString())?.QueryString("guid");
						if (!string.IsNullOrEmpty(guid)) noToGuid[no] = guid;
					}

					var figureByGuid = new Dictionary<string, DData>(noToGuid.Count);
					if (noToGuid.Count > 0)
					{
						// Figures for all guids of the row are fetched in one call.
						// BuildRoleFigure stores null for a guid with no figure, and such guids
						// are skipped below.
						await Figure.ResolveAsync(noToGuid.Values, (@in, guid, figure) => { @in[guid] = BuildRoleFigure(guid, figure); }, figureByGuid);
					}

					var list = new List<DData>(votedNos.Length);
					foreach (int no in votedNos)
					{
						if (no <= 0 || !noToGuid.TryGetValue(no, out string guid)) continue;
						if (!figureByGuid.TryGetValue(guid, out DData data) || data == null) continue;

						data.Set("no", no);
						data.Set("isTop3", System.Array.IndexOf(top3, no) >= 0);
						list.Add(data);
					}

					// targets keeps every voted number, while roles holds only the resolved ones.
					// For example, votes [3,7] where 7 has no guid give targets [3,7] and one role
					// with no 3.
					result.Add(new DData("round", seasonRound, "isSettled", true, "targets", votedNos, "roles", list.ToArray()));

					if (isCurrentSeason) coveredRounds.Add(seasonRound);
				}
			}

			//2. 旧数据仍在本地投票桶时展示该轮
			for (int round = 1; round <= 3; round++)
			{
				if (coveredRounds.Contains(round)) continue;

				int[] votedNos = cupInfo.GetVote(round);
				if (votedNos == null || votedNos.Length == 0) continue;

				var noToGuid = new Dictionary<int, string>(votedNos.Length);
				foreach (int no in votedNos)
				{
					if (no <= 0) continue;

					// Here currentMembers maps the number directly to a guid string, unlike the
					// nested members of settled rows.
					string guid = currentMembers?.QueryString(no.ToString());
					if (!string.IsNullOrEmpty(guid)) noToGuid[no] = guid;
				}

				var figureByGuid = new Dictionary<string, DData>(noToGuid.Count);
				if (noToGuid.Count > 0)
				{
					await Figure.ResolveAsync(noToGuid.Values, (@in, guid, figure) => { @in[guid] = BuildRoleFigure(guid, figure); }, figureByGuid);
				}

				var list = new List<DData>(votedNos.Length);
				foreach (int no in votedNos)
				{
					if (no <= 0 || !noToGuid.TryGetValue(no, out string guid)) continue;
					if (!figureByGuid.TryGetValue(guid, out DData data) || data == null) continue;

					data.Set("no", no);
					list.Add(data);
				}

				// Unsettled entries carry no isTop3 flag.
				result.Add(new DData("round", round, "isSettled", false, "targets", votedNos, "roles", list.ToArray()));
			}

			// With no entries, the reply is a bare success without a datas field.
			if (result.Count == 0) return ResponseUtil.Success;
			result.Sort(static (a, b) => a.QueryInt("round").CompareTo(b.QueryInt("round")));
			return new DData("datas", result.ToArray());
		}

		/// <summary>
		/// Converts a resolved figure into the client shape by renaming n, ic, hf and tl; a null
		/// figure yields null.
		/// </summary>
		private static DData BuildRoleFigure(string guid, DData figure)
		{
			if (figure == null) return null;
			return new DData("guid", guid, "name", figure.Query("n"), "icon", figure.Query("ic"), "frame", figure.Query("hf"), "title", figure.Query("tl"));
		}
	}

}
