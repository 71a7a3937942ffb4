/*
 * Keeps the battle's player roster as an ordered string list under "allPlayers", where list order
 * is rank order, plus one DData per player keyed by its id, and builds rank entries from them with
 * the "show" value as score.
 */
using System.Collections.Generic;

namespace ETModel
{
	public class VoidClashBattleData : ThemeModuleData
	{
		/// <summary>
		/// 添加帕鲁
		/// </summary>
		/// <param name="iid">玩家ID</param>
		public void AddPlayer(string iid)
		{
			var list = GetStringList("allPlayers");
			if (list == null)
			{
				list = new List<string>();
			}

			// Duplicate ids are ignored, so each id appears once and keeps its first position.
			if (list.Contains(iid))
				return;

			list.Add(iid);
			// Writing back is needed because a freshly created list is not stored otherwise.
			Set("allPlayers", list);
		}

		/// <summary>
		/// 设置帕鲁
		/// </summary>
		/// <param name="list"></param>
		public void SetPlayer(List<string> list)
		{
			Set("allPlayers", list);
		}

		/// <summary>
		/// 获取玩家列表
		/// </summary>
		/// <returns></returns>
		public List<string> GetPlayers()
		{
			return GetStringList("allPlayers");
		}

		/// <summary>
		/// 设置玩家数据
		/// </summary>
		/// <param name="iid"></param>
		/// <param name="data"></param>
		public void SetPlayerData(string iid, DData data)
		{
			SetData(iid, data);
		}

		/// <summary>
		/// 获取玩家数据
		/// </summary>
		/// <param name="iid"></param>
		public DData GetPlayerData(string iid)
		{
			return GetData(iid);
		}

		/// <summary>
		/// 获取排行榜数据
		/// </summary>
		/// <returns></returns>
		public RankMember[] GetRankRecords(int from, int count)
		{
			var players = GetPlayers();
			// 无玩家数据
			if (players == null || players.Count == 0)
				return null;

			// 校准数量
			if (players.Count < count)
				count = players.Count;
			RankMember[] array = new RankMember[count];
			// Rank is the 1-based list position: with 3 players and count 5, count drops to 3 and
			// from 1 fills slots 0 to 2 with ranks 1 to 3.
			for (int i = from; i <= count; i++)
			{
				array[i - 1] = new RankMember()
				{
					Guid = players[i - 1],
					Rank = i,
					Score = GetPlayerData(players[i - 1])?.QueryInt("show") ?? 0,
				};
			}

			return array;
		}

		/// <summary>
		/// 获取自己的排名
		/// </summary>
		/// <param name="me"></param>
		/// <returns></returns>
		public RankMember GetRankRecord(string me)
		{
			var players = GetPlayers();
			// 无玩家数据
			if (players == null || players.Count == 0)
				return null;

			if (players.Contains(me))
				return new RankMember()
				{
					Guid = me, Rank = players.IndexOf(me) + 1,
					Score = GetPlayerData(me)?.QueryInt("show") ?? 0
				};

			// A player not on the roster gets rank 0 and no score.
			return new RankMember() { Guid = me, Rank = 0 };
		}

		public VoidClashBattleData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
		{
		}
	}
}/// namespace ETModel
