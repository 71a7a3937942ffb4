using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 魔渊鏖战：活动时长按天平均分成 3 轮战斗（同 BossRiseBattleTimerConfig），最后一轮在提前结算时间结束（VoidClashBattleState.Over），
	/// 结束时按最高积分排行结算
	/// </summary>
	public class Theme_VoidClashBattle : Theme_Rank
	{
		/// <summary>
		/// 提前结算时间（guessed: as BossRiseBattleTimerConfig.AheadBalanceTime）
		/// </summary>
		public const int AheadBalanceTime = 3 * 3600;

		/// <summary>
		/// 阶段计时器（状态为 VoidClashBattleState）
		/// </summary>
		public ChainTimer Timer;

		/// <summary>
		/// 当前阶段（VoidClashBattleState：1 到 3 为第几轮战斗）
		/// </summary>
		public override int Stage => Timer?.State ?? VoidClashBattleState.Null;

		public bool IsBattle => VoidClashBattleState.IsBattle(Stage);

		protected override void StartTimer()
		{
			Timer?.Dispose();
			int count = VoidClashBattleState.Over - VoidClashBattleState.Battle1;
			long battleTime = Config.Duration / count * 86400L;
			Timer = ChainTimer.Create("VoidClashBattle").SetTime(StartTime).ConfigSkipNode(true);
			for (int i = 0; i < count; i++)
			{
				Timer.AddNode(i * battleTime, VoidClashBattleState.Battle1 + i);
			}
			Timer.AddNode(count * battleTime - AheadBalanceTime, VoidClashBattleState.Over);
			Timer.SetHandler(OnTimer).Start();
		}

		private void OnTimer(ChainTimer timer)
		{
			if (VoidClashBattleState.IsOver(timer.State))
			{
				Balance(RankDate);
			}
		}

		/// <summary>
		/// 角色的本期开启：九个 BOSS（3 轮 × 3 条路线，bossIndex 1-9）的推荐关卡、推荐失败次数、推荐备份与士气各一格，从 0 开始
		/// （guessed: no file fills them; the battle over and the GM reset read them by boss index）
		/// </summary>
		protected override void OnOpen(Role role, Theme theme)
		{
			VoidClashBattle voidClash = (VoidClashBattle)theme;
			voidClash.Recommend = new List<int>(new int[9]);
			voidClash.Failure = new List<int>(new int[9]);
			voidClash.RecommendEx = new List<int>(new int[9]);
			voidClash.AutoLevel = new List<int>(new int[9]);
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			Timer?.Dispose();
			Timer = null;
		}
	}
}
