/*
 * Base for theme handlers that settle once near the end of their run. Starting or scheduling arms
 * one delayed timer, and disposing cancels it. When the timer fires, Balance clears the timer id
 * and passes the captured start time to the subclass's DoBalance.
 */
using ETModel;

namespace ETHotfix
{
	public abstract class Theme_Balance : AThemeHandler
	{
		protected static readonly string Mail_BalanceTitle;
		protected static readonly string Mail_BalanceContent;

		/// <summary>
		/// Id of the pending settlement timer; zero means none is armed, which DeleteTimer checks
		/// before removing.
		/// </summary>
		protected long m_TimerId;

		protected abstract void DoBalance(long date);

		/// <summary>
		/// Seconds before EndTime at which settlement fires; zero settles exactly at EndTime.
		/// </summary>
		protected virtual int BalanceTime => 0;

		protected override void OnDispose()
		{
			DeleteTimer();
		}

		protected void DeleteTimer()
		{
			if (m_TimerId != 0)
			{
				TimerComponent.Instance.Remove(m_TimerId);
				m_TimerId = 0;
				Log.EventYellow($"主题活动({Name}/{ID}) 移除结算定时器");
			}
		}

		protected virtual void StartTimer()
		{
			// Any earlier timer is cancelled first, so rescheduling never leaves two settlements
			// armed.
			DeleteTimer();
			if (!IsOpening())
			{
				return;
			}

			var date = this.StartTime;
			// Seconds until settlement: EndTime 10000, Now 9000 and BalanceTime 0 give 1000,
			// scaled by 1000 for the delay; nothing is armed once that point has passed.
			var left = this.EndTime - DateMgr.Game.Now - BalanceTime;
			if (left <= 0)
			{
				return;
			}

			m_TimerId = TimerComponent.Instance.Delay(left * 1000, () => Balance(date));
			LogBalanceTime(left);
		}

		protected virtual void SetupStepBalance()
		{
		}

		protected void LogBalanceTime(long time)
		{
			Log.EventYellow($"主题活动({Name}/{ID}) 开启结算定时器，结算时间 [{GetTimeDesc(DateMgr.Game.Now + time)}]");
		}

		protected override void OnScheduled(bool runInitEvent)
		{
			StartTimer();
		}

		protected override void OnStart(TimeScheduler scheduler)
		{
			StartTimer();
		}

		public void Balance(long date)
		{
			// The timer has already fired, so its id is cleared before DoBalance, which may arm a
			// new one.
			m_TimerId = 0;
			Log.Event("主题活动结算", $"[{DateMgr.Game.NowStdFormat}-{Scheduler.StartTimeDesc}-{Scheduler.EndTimeDesc}-{GetTimeDesc(date)}]活动({Name}/{ID}) 开始结算");
			DoBalance(date);
		}
	}
}
