/*
 * Claims a sweep reward without fighting. The zone server returns the player's rank, the rank
 * band's win amount of its item is granted, and one challenge is consumed. The band lookup follows
 * the same rule as the battle command.
 */
using ETModel;
using static ETHotfix.Api;

namespace ETHotfix
{
	public class CMD_DESTINYARENA_SWEEP : LegionCommand
	{
		public override ushort GetMsgID() => 9461;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			//活动关闭时也要能扫荡
			if (!role.IsUnlock(165)) return ResponseUtil.CommonError("NotOpen");

			DData sweepRet = await Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(), IMSGID.CMD_G2CS_ZONE_DESTINYARENA_SWEEP, new DData("guid", role.Guid));
			if (!ErrType.IsSuccess(sweepRet)) return sweepRet;

			int rank = sweepRet.QueryInt("rank");
			ZoneDestinyArenaBattleConfig config = GetDestinyArenaBattleBonusConfig(rank);
			// A band without an item or win amount gives nothing, so the sweep is refused before a
			// challenge is spent.
			if (config == null || config.Item <= 0 || config.Win <= 0)
			{
				return ResponseUtil.CommonError("DestinyArena_SweepNoReward");
			}

			// The challenge is consumed only once a rewarding band has been found.
			if (!role.TryConsumeDestinyArenaChallenge()) return ResponseUtil.CommonError("Ladder_Match_AmountEmpty");

			role.GiveBonus(BonusInfo.Build(config.Item, config.Win), "铁域争锋");

			DData data = new DData("rank", rank, "bonus", role.ExportBonus());
			return data;
		}

		/// <summary>
		/// Uses the same band rule as the battle command: the first row with Max &lt;= rank &lt;=
		/// Min, where Min 0 is open-ended.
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
	}

}
