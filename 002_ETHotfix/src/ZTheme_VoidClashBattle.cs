namespace ETHotfix
{
	using System.Collections.Generic;
	using System.Linq;
	using ETModel;

	/// <summary>
	/// 战区主题活动：魔渊鏖战的战区积分排行（主题模块 VoidClashBattle：玩家按积分从高到低排列，玩家数据的 show 为积分）
	/// </summary>
	public class ZTheme_VoidClashBattle : AZoneThemeModuleHandler<VoidClashBattleModule>
	{
		/// <summary>
		/// 排行默认查询数（guessed: no file shows it）
		/// </summary>
		public const int ShowCount = 100;

		protected override string ModuleName => "VoidClashBattle";

		/// <summary>
		/// 游戏服推来的玩家最高积分：记下并重排名次
		/// </summary>
		public string ChangerScore(string guid, int value)
		{
			VoidClashBattleData data = Module.GetWorking(ID);
			if (data == null)
			{
				return "Activity_Expired";
			}

			DData player = data.GetPlayerData(guid) ?? new DData();
			player.SetInt("show", value);
			data.SetPlayerData(guid, player);
			data.AddPlayer(guid);

			// 名次按列表顺序：积分高的在前，积分相同时先上榜的在前
			List<string> players = data.GetPlayers()
				.OrderByDescending(p => data.GetPlayerData(p)?.QueryInt("show") ?? 0)
				.ToList();
			data.SetPlayer(players);
			return null;
		}

		/// <summary>
		/// 排行：from 起 count 名（参数名 guessed: no sender in the files）
		/// </summary>
		public async ETTask<DData> GetRank(DData args)
		{
			await ETTask.CompletedTask;
			VoidClashBattleData data = Module.GetWorking(ID);
			if (data == null)
			{
				return ResponseUtil.CommonError("Activity_Expired");
			}

			return new DData("list", data.GetRankRecords(args.QueryInt("from", 1), args.QueryInt("count", ShowCount)));
		}

		/// <summary>
		/// 玩家查看积分排行：前 ShowCount 名与自己的名次（回复的键 guessed: list, self）
		/// </summary>
		public async ETTask<DData> GetPlayerScore(string guid)
		{
			await ETTask.CompletedTask;
			VoidClashBattleData data = Module.GetWorking(ID);
			if (data == null)
			{
				return ResponseUtil.CommonError("Activity_Expired");
			}

			return new DData("list", data.GetRankRecords(1, ShowCount), "self", data.GetRankRecord(guid));
		}
	}
}
