/*
 * Runs a boss theme on a chain timer whose states mark battle and balance rounds: each tick resets
 * the rank date to the current round's battle start, and a balance state settles the rank.
 * Server-wide damage goes to the zone server through AddDamageAsync, or is requested through
 * SyncRemote. The zone server's data enters Import, which keeps one data set per ID and start time
 * and pushes it to online roles through SyncRole.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 活动BOSS（世界BOSS）：计时器分轮战斗与结算（ThemeBossTimerConfig），战斗中按最高伤害排行；
	/// 全服BOSS的伤害由战区服（ZTheme_ThemeBoss）累计，同步到本服（Import）再同步到角色的主题（SyncRole）
	/// </summary>
	public class Theme_ThemeBoss : Theme_Rank
	{
		/// <summary>
		/// 活动主计时器
		/// </summary>
		public ChainTimer Timer;

		/// <summary>
		/// 战区服同步来的本期全服BOSS数据（轮数、首服开服时间、伤害、目标伤害）
		/// </summary>
		protected ThemeBossData m_Data;

		/// <summary>
		/// 当前轮数
		/// </summary>
		public override int Stage => ThemeBossTimerState.GetStage(Timer.State);

		public bool IsBattle => ThemeBossTimerState.IsBattleState(Timer.State);

		public bool IsBalance => ThemeBossTimerState.IsBalanceState(Timer.State);

		/// <summary>
		/// 战斗中才记入排行
		/// </summary>
		public override bool CheckRule()
		{
			return Support && IsBattle;
		}

		protected override void StartTimer()
		{
			// Disposing the old timer first keeps a restart from leaving two timers that both call
			// OnTimer.
			Timer?.Dispose();
			Timer = ThemeBossTimerConfig.CreateTimer(Config, StartTime);
			Timer.SetHandler(OnTimer).Start();
			// Set at once so RankDate holds the current round's date before the first tick.
			SetupRankDate(Timer);
		}

		protected override void OnScheduled(bool runInitEvent)
		{
			base.OnScheduled(runInitEvent);
			// Only an opening theme asks the zone server for data here, while OnStart asks every
			// time.
			if (IsOpening())
			{
				SyncRemote();
			}
		}

		protected override void OnStart(TimeScheduler scheduler)
		{
			base.OnStart(scheduler);
			SyncRemote();
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			Timer?.Dispose();
			Timer = null;
		}

		private void OnTimer(ChainTimer timer)
		{
			// Updated before Balance so the settled rank uses this round's battle-start date.
			SetupRankDate(timer);
			if (ThemeBossTimerState.IsBalanceState(timer.State))
			{
				Balance(RankDate);
			}
		}

		/// <summary>
		/// 本轮排行的日期为本轮战斗开始的时间
		/// </summary>
		protected void SetupRankDate(ChainTimer timer)
		{
			m_RankDate = timer.GetStateTime(ThemeBossTimerState.GetRankStartState(timer.State));
		}

		/// <summary>
		/// 主题的第 step 个 Step 开始时所在的轮数
		/// </summary>
		protected int GetBalancedStage(int step)
		{
			int state = Timer.GetTimeState(Config.GetStepTime(StartTime, step));
			// A negative state means the step time falls before the timer's first node, which
			// counts as stage 0.
			return state < 0 ? 0 : ThemeBossTimerState.GetStage(state);
		}

		/// <summary>
		/// 请求战区服把本期全服BOSS数据同步到本服
		/// </summary>
		protected virtual void SyncRemote()
		{
			Api.Zone.PostZone(StartTime, IMSGID.MSG_G2CS_THEME_BOSS_SYNC_REMOTE, new DData("id", ID, "dist", App.DistId));
		}

		/// <summary>
		/// 战区服同步来的全服BOSS数据；有变动时同步给在线角色
		/// </summary>
		public void Import(DData args)
		{
			string index = $"{ID}_{StartTime}";
			// The key joins ID and StartTime, so a new period of the same theme drops the old data
			// instead of merging into it.
			if (m_Data == null || m_Data.Index != index)
			{
				m_Data = new ThemeBossData(index, new DData());
			}

			if (m_Data.ImportData(args))
			{
				// Online roles are refreshed only when ImportData reports a change.
				SingleComponent<PlayerComponent>.Instance?.BroadcastAction(SyncRole, Name);
			}
		}

		/// <summary>
		/// 全服BOSS数据写入角色的主题
		/// </summary>
		public void SyncRole(Role role)
		{
			var theme = role.GetTheme<ThemeBoss>(ID);
			// Roles without this theme, or calls before any import, are left untouched.
			if (theme == null || m_Data == null)
			{
				return;
			}

			theme.ServerTime = m_Data.ServerTime;
			theme.ServerDamage = m_Data.Damage;
			theme.TargetDamage = m_Data.TargetDamage;
		}

		protected override void SyncModule(Role role)
		{
			SyncRole(role);
		}

		/// <summary>
		/// 伤害提交到战区服的本轮BOSS，成功时返回战区服的全服BOSS数据
		/// </summary>
		public async ETTask<DData> AddDamageAsync(Role role, long damage)
		{
			// Stage is read when the request is sent, so the damage counts for the round current
			// at that moment.
			DData resp = await Api.Zone.SendZone(StartTime, IMSGID.CMD_G2CS_THEME_BOSS_SYNC_DAMAGE, new DData("id", ID, "stage", Stage, "damage", damage));
			// On failure the zone reply is returned as is, and no local data changes.
			if (!ErrType.IsSuccess(resp))
			{
				return resp;
			}

			Import(resp);
			SyncRole(role);
			return resp;
		}

		/// <summary>
		/// 领取全服伤害气泡：本活动的 BOSS 行（ThemeBossConfig，第 n 行）在全服伤害达到目标伤害的 n/行数 时可领，
		/// 发其 Reward（道具、数量成对），已领到第 ReceiveStep 个。Guessed, as no file shows which table pays the
		/// bubbles: the boss rows and an even split of the target; isFill (补领) claims the same way.
		/// </summary>
		public string ReceiveAllReward(Role role, ThemeBoss theme, bool isFill)
		{
			int count = 0;
			// Rows are numbered from 1 without gaps, and the first missing index ends the count.
			while (ThemeBossConfigCategory.Instance.GetConfig(ID, count + 1) != null)
			{
				count++;
			}
			if (count == 0 || theme.TargetDamage <= 0)
			{
				return ErrorCode.Activity_NoBonus;
			}
			// Integer division: with 4 rows, a target of 1000 and server damage of 600, 600*4/1000
			// = 2, so rows 1 and 2 can be claimed; damage past the target is capped at 4 rows.
			int reached = (int) System.Math.Min(count, theme.ServerDamage * count / theme.TargetDamage);
			if (reached <= theme.ReceiveStep)
			{
				return ErrorCode.Activity_NoBonus;
			}
			for (int n = theme.ReceiveStep + 1; n <= reached; n++)
			{
				int[] reward = ThemeBossConfigCategory.Instance.GetConfig(ID, n).Reward;
				// Rewards are item and count pairs; a trailing odd entry is ignored.
				for (int i = 0; i + 1 < reward.Length; i += 2)
				{
					role.GiveBonus(reward[i], reward[i + 1], Name);
				}
			}
			// Storing the highest paid row means a repeat call pays nothing until the damage rises
			// further.
			theme.ReceiveStep = reached;
			return null;
		}

		/// <summary>
		/// 挑战（扫荡）检查：战斗中才能挑战
		/// </summary>
		public virtual string CheckChallenge(ThemeBoss theme, bool isSweep = false)
		{
			if (!IsBattle)
			{
				// A balance state between battles reports not open, and any other non-battle state
				// reports finished.
				return IsBalance ? "Daily_Boss_NoOpen" : "Daily_Boss_Finish";
			}

			return ThemeComponentSystem.CheckThemeBossStart(SingleComponent<ThemeComponent>.Instance, theme, isSweep);
		}

		/// <summary>
		/// 到期时补发已完成未领取的任务奖励
		/// </summary>
		protected override void OnClose(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpireTaskBonus(role, theme);
			}
		}
	}
}
