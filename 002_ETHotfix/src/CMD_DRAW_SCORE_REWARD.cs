/*
 * Handles message 6059, which pays out draw-score boxes from DrawScoreConfigCategory once the
 * available points reach each box's Score. Available points are TotalNormalTimes minus
 * UseDrawScore. When the maximum box is paid, its score is spent and all box flags are cleared, so
 * another cycle can pay out. Otherwise the loop stops after one pass.
 */
using ETModel;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ETHotfix
{
	[RoleCommand(6059, needLock: true)]
	public class CMD_DRAW_SCORE_REWARD : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6059;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			Role role = player.Role;
			ICollection<DrawScoreConfig> values = DrawScoreConfigCategory.Instance.Values;
			DrawScoreConfig max = DrawScoreConfigCategory.Instance.GetMax();
			if (max == null || max.Score <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			int score = max.Score;
			bool hasReward = false;
			int availableScore;
			while (true)
			{
				availableScore = role.DrawInfo.TotalNormalTimes - role.DrawInfo.UseDrawScore;
				bool givenThisRound = false;
				bool reachedMax = false;
				// The break relies on values being in ascending Score order, because iteration
				// stops at the first box the points do not reach.
				foreach (DrawScoreConfig config in values)
				{
					if (availableScore < config.Score)
					{
						break;
					}
					if (!role.DrawInfo.CheckDrawScoreBoxFlag(config.Id))
					{
						List<BonusInfo> bonusInfos = config.GetBonusInfos();
						role.GiveBonus(bonusInfos, "抽卡积分奖励", 0);
						role.DrawInfo.SetDrawScoreBoxFlag(config.Id);
						givenThisRound = true;
						hasReward = true;
						if (config.Id == max.Id)
						{
							reachedMax = true;
						}
					}
				}
				if (reachedMax)
				{
					// Example: max Score 100 and 250 available points. The first pass pays every
					// box and spends 100, the second does the same with 150 left, and the third,
					// with 50, pays only boxes up to 50 and stops.
					role.DrawInfo.UseDrawScore += score;
					role.DrawInfo.ClearDrawScoreBoxFlag();
				}
				else if (!givenThisRound || !reachedMax)
				{
					break;
				}
			}
			if (hasReward)
			{
				DData bonus = role.ExportBonus();
				if (bonus != null)
				{
					DData result = new DData();
					result.Set("rewards", bonus);
					return result;
				}
			}
			return await ResponseUtil.SuccessTask();
		}
	}
}
