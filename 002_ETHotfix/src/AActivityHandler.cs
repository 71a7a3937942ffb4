/*
 * Base class for event activities. Initialize builds a TimeScheduler from the handler's
 * ActivitiesConfig and must run first, since Config and Scheduler are set only there. The
 * scheduler's start, end and step events refresh the handler's state in ActivityComponent, run the
 * subclass hook, and then Sync each online role through PlayerComponent's broadcast. Sync keeps
 * each role's Activity in line with the current period. The claim, buy and task methods return
 * null on success or an Activity.Message text on refusal. The expired-bonus helpers mail out what
 * was earned but never claimed.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 运营活动处理者：按配置调度活动时间，活动开启、更新（Step）、结束时为在线角色同步其活动实体；
	/// 角色进入世界时由 ActivityComponent 同步。领奖、购买、过期补发的通用做法在此，子类按玩法重写
	/// </summary>
	public abstract class AActivityHandler : IActivityHandler
	{
		// **************************************************************** //

		public ActivitiesConfig Config;

		/// <summary>
		/// The normal reward mail title and content, looked up by Name in Initialize.
		/// </summary>
		protected string MailTitle { get; set; }
		protected string MailContent { get; set; }

		/// <summary>
		/// A missing scheduler or a negative start time gives 0. Sync compares each role's
		/// activity.StartTime against this value, and GetStep treats 0 as having no steps.
		/// </summary>
		public long StartTime => Scheduler == null || Scheduler.StartTime < 0 ? 0L : Scheduler.StartTime;

		public long EndTime => Scheduler?.EndTime ?? 0L;

		// **************************************************************** //

		public override bool IsOpening()
		{
			// Config.Disable closes the activity even while its scheduler is running. Sync then
			// removes the activity from every role it reaches.
			return Scheduler != null && Scheduler.IsOpening && !Config.Disable;
		}

		/// <summary>
		/// ActivityComponent 加载处理者时调用；重载（reload）时为在线角色重新同步
		/// </summary>
		public void Initialize(ActivitiesConfig config, bool reload)
		{
			Config = config;
			ID = config.Id;
			Name = config.Name;
			// Index is the Id as text. It is the key that GetActivity and Activities.New use for
			// this handler's activity.
			Index = ID.ToString();
			MailTitle = ActivitiesConfig.GetMailTitle(Name);
			MailContent = ActivitiesConfig.GetMailContent(Name);

			// OnInitialized runs before this call creates the new Scheduler, so an override must
			// not depend on the scheduler being set up.
			OnInitialized();

			// Each Initialize creates a new scheduler, so a reload replaces the previous one.
			Scheduler = TimeScheduler.Create(Name);
			switch (Config.OpenType)
			{
				case 0:
					// 无活动：不设时间，调度器不会开启
					break;
				// OpenType 3 is only logged. Like OpenType 0, it gets no time, but it still gets
				// the events and Start below.
				case 3:
					Log.Error($"不支持活动开启类型：{Config.OpenType}");
					break;
				default:
					{
						// 开始时间为 0 时为开服时间，再延后 OpenDelay 秒
						long startTime = Config.StartTime;
						if (startTime == 0) startTime = GameWorld.I.Game.OpenTime;
						// OpenDelay is added to any start time, not only to the server open time.
						// For example, StartTime 1000 with OpenDelay 60 gives 1060.
						startTime += Config.OpenDelay;
						Scheduler.SetTime(startTime, Config.EndTime)
							.SetDuration(Config.Duration, Config.DurationUnit)
							.SetInterval(Config.Interval, Config.IntervalUnit)
							.SetStep(Config.Step, Config.StepUnit)
							.SetLoops(Config.Loops);
					}
					break;
			}

			// The events are attached before Start, and RefreshState runs after it, so the state
			// that is stored reflects whether the scheduler opened.
			Scheduler.AddStartEvent(OnStartEvent)
			.AddEndEvent(OnStopEvent)
			.AddStepEvent(OnStepEvent)
			.Start(false);
			ActivityComponent.Instance.RefreshState(this);
			OnScheduled(reload);

			if (reload)
			{
				// A first load does not sync anyone here. A reload resyncs every online role
				// against the new schedule.
				SyncAll();
			}
		}

		protected virtual void OnInitialized() { }

		protected virtual void OnScheduled(bool runInitEvent) { }

		public override void Reset()
		{
			// OnReset receives the scheduler before it is reset, so a subclass can still read the
			// old period. If Initialize never ran, OnReset receives null.
			OnReset(Scheduler);
			Scheduler?.Reset();
			ActivityComponent.Instance.RefreshState(this);
			Log.EventYellow($"重置运营活动({Name}/{ID}) ！！");
		}

		protected string GetTimeDesc(long time)
		{
			return DateMgr.Game.GetTimeDesc(time, "yyyy-MM-dd HH:mm:ss");
		}

		// **************************************************************** //
		// 活动（服务器）事件

		protected virtual void OnStart(TimeScheduler scheduler) { }

		protected virtual void OnStop(TimeScheduler scheduler) { }

		protected virtual void OnStep(TimeScheduler scheduler) { }

		protected virtual void OnReset(TimeScheduler scheduler) { }

		private void OnStartEvent(TimeScheduler scheduler)
		{
			// The state is refreshed before OnStart, so the hook already sees the handler as
			// opening. SyncAll runs last, so roles pick up whatever OnStart changed.
			Log.EventBlue($"[{scheduler.StartTimeDesc}] 运营活动({Name}/{ID}) 开启！！");
			ActivityComponent.Instance.RefreshState(this);
			OnStart(scheduler);
			SyncAll();
		}

		private void OnStopEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[{scheduler.StartTimeDesc}] 运营活动({Name}/{ID}) 结束！！");
			// After the end event IsOpening is false, so the SyncAll below runs Stop for each
			// online role that holds this activity.
			ActivityComponent.Instance.RefreshState(this);
			OnStop(scheduler);
			SyncAll();
		}

		private void OnStepEvent(TimeScheduler scheduler)
		{
			// A step does not refresh the state. SyncAll lets Sync's loop replay the new step for
			// each role.
			Log.EventBlue($"[{scheduler.StartTimeDesc}] 运营活动({Name}/{ID}) 更新！！");
			OnStep(scheduler);
			SyncAll();
		}

		private void SyncAll()
		{
			// If PlayerComponent has no instance, nothing is synced.
			SingleComponent<PlayerComponent>.Instance?.BroadcastAction(Sync, Name);
		}

		// **************************************************************** //
		// 角色事件

		/// <summary>
		/// 角色的本期活动开启（activity.OnStart 之后）
		/// </summary>
		protected virtual void OnOpen(Role role, Activity activity) { }

		/// <summary>
		/// 角色的本期活动结束（移除之前）
		/// </summary>
		protected virtual void OnClose(Role role, Activity activity) { }

		/// <summary>
		/// 角色的活动进入下一个 Step（activity.Step 已更新）
		/// </summary>
		protected virtual void OnStep(Role role, Activity activity) { }

		/// <summary>
		/// 开启中：没有本期活动（或活动属于别的一期）且角色已解锁时开启本期，再补上经过的 Step；
		/// 未开启：结束角色的活动
		/// </summary>
		public override void Sync(Role role)
		{
			Activity activity = role.GetActivity(Index);
			if (!IsOpening())
			{
				if (activity != null)
				{
					Stop(role, activity);
				}
				return;
			}

			// A different StartTime means the role's activity belongs to an earlier period. For
			// example, a stored 100 against a current 200 closes the old activity before a new one
			// is created.
			if (activity != null && activity.StartTime != StartTime)
			{
				Stop(role, activity);
				activity = null;
			}

			if (activity == null)
			{
				// A role that has not unlocked the activity gets none, and a later Sync tries
				// again.
				if (!Config.IsUnlock(role))
				{
					return;
				}
				activity = role.Activities.New(Index, null) as Activity;
				// If New does not yield an Activity, the role is left without one.
				if (activity == null)
				{
					return;
				}
				// The period's times are copied so that later syncs can tell when a new period has
				// begun.
				activity.StartTime = StartTime;
				activity.EndTime = EndTime;
				activity.OnStart();
				OnOpen(role, activity);
			}

			int step = GetStep();
			// The loop replays each missed step in turn. For example, an activity at step 1 with
			// GetStep returning 3 advances twice, and OnStep runs for step 2 and then for step 3.
			while (activity.Step < step)
			{
				activity.SetStep(activity.Step + 1);
				activity.OnStep();
				OnStep(role, activity);
			}
		}

		/// <summary>
		/// 本期开始以来经过的 Step 数（没有 Step 时为 0）
		/// </summary>
		protected int GetStep()
		{
			// Without a step length or without a start time the result is 0, so Sync's step loop
			// never runs.
			if (Config.Step <= 0 || StartTime <= 0)
			{
				return 0;
			}
			return DateMgr.Game.GetPeriods(StartTime, Config.Step, Config.StepUnit);
		}

		public override void Stop(Role role, Activity activity)
		{
			// OnClose runs while the activity is still on the role, so a subclass can still read
			// its progress.
			OnClose(role, activity);
			role.RemoveActivity(activity);
		}

		/// <summary>
		/// 充值到账后（默认无处理）
		/// </summary>
		public override void OnCharged(Role role, Activity activity, int no)
		{
		}

		/// <summary>
		/// 手动重置（CMD_ACTIVITY_RESET，CheckResetManual 已检查）：先补发未领取的奖励，再从今天重新开始
		/// </summary>
		public override void DoReset(Role role, Activity activity)
		{
			// expired false means the normal mail title and content are used and the log records
			// the payout as not expired. The activity then restarts from today's day start.
			DoExpiredBonus(role, activity, false);
			activity.Reset(DateMgr.Game.GetDayStartTime());
		}

		// **************************************************************** //
		// 领奖与购买

		public override string DoBonus(Role role, int no)
		{
			// The checks run in order: no activity, then unknown number, then already claimed,
			// then not finished. Each refusal returns its message, and only a request that passes
			// all four is paid.
			Activity activity = role.GetActivity(Index);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			ActivityConfig config = activity.GetConfig(no);
			if (config == null)
			{
				return Activity.Message.NoBonus;
			}

			// The daily sign's second sign of a claimed number is CheckDailySign's to allow.
			if (activity.IsBonused(no) && !(activity is ActivityDailySign))
			{
				return Activity.Message.Bonused;
			}

			if (!activity.IsFinish(no))
			{
				return Activity.Message.NotFinish;
			}

			DoBonus(role, activity, config);
			return null;
		}

		/// <summary>
		/// 发放一档奖励（payload：可选奖励的选择）
		/// </summary>
		public virtual void DoBonus(Role role, Activity activity, ActivityConfig config, int payload = 0)
		{
			// The number is marked claimed before the reward is given. BuildExtraBonus is called
			// with a null bonus and msg true, so the default adds nothing extra.
			activity.SetBonused(config.No);
			role.GiveBonus(config.GetBonusInfos(), Name);
			DoExtraBonus(role, activity, BuildExtraBonus(role, activity, config, null, true));
			LogToDB(role, activity, config.No, false, false);
		}

		/// <summary>
		/// 已开通（VIP）时发放全部已达成未领取的档位
		/// </summary>
		protected void DoAutoBonus(Role role)
		{
			Activity activity = role.GetActivity(Index);
			var configs = activity?.GetConfigs();
			if (configs == null)
			{
				return;
			}

			foreach (var (no, config) in configs)
			{
				// Number 0 and the numbers already claimed as VIP are skipped. Each remaining
				// number goes through DoBonus(role, no), so it gets that method's checks, and its
				// result is ignored.
				if (no == 0 || activity.IsVipBonused(no) || !activity.IsFinish(no))
				{
					continue;
				}
				DoBonus(role, no);
			}
		}

		/// <summary>
		/// 购买一档（扣消耗，给奖励，记录购买次数）
		/// </summary>
		public override string DoBuy(Role role, int no)
		{
			Activity activity = role.GetActivity(Index);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			ActivityConfig config = activity.GetConfig(no);
			if (config == null)
			{
				return Activity.Message.NoBonus;
			}

			// A price of 0 costs nothing. A positive price is paid in CostItem when one is set,
			// otherwise in diamonds.
			if (config.Price > 0)
			{
				if (config.CostItem > 0)
				{
					role.CostItem(config.CostItem, config.Price, Name);
				}
				else
				{
					role.UseDiamond(config.Price, Name);
				}
			}
			// Records one purchase of this number before the reward is given.
			activity.AddProgress(no);
			role.GiveBonus(config.GetBonusInfos(), Name);
			LogToDB(role, activity, no, false, false);
			return null;
		}

		public override string DoBuyScore(Role role, int num)
		{
			// The default refuses every score purchase.
			return "Data_Error";
		}

		public override string DoBonusTask(Role role, int task)
		{
			Activity activity = role.GetActivity(Index);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			ActivityTaskConfig config = activity.GetTaskConfig(task);
			if (config == null)
			{
				return Activity.Message.NoBonus;
			}

			if (activity.IsTaskBonused(task))
			{
				return Activity.Message.Bonused;
			}

			if (!activity.IsTaskFinish(task))
			{
				return Activity.Message.NotFinish;
			}

			// As in DoBonus, the task is marked claimed before its reward is given.
			activity.SetTaskBonused(task);
			role.GiveBonus(config.GetBonusInfos(), Name);
			LogTask(role, activity, task, false);
			return null;
		}

		/// <summary>
		/// 一键领取一组已完成未领取的任务奖励
		/// </summary>
		public virtual string DoBonusTaskAll(Role role, int group)
		{
			Activity activity = role.GetActivity(Index);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			var tasks = activity.GetTasks();
			if (tasks == null)
			{
				return Activity.Message.NoBonus;
			}

			// All matching tasks are merged into one GiveBonus call, and each task is logged on
			// its own. A group with nothing to claim, including an unknown group, returns
			// AllBonused.
			BonusInfos bonus = BonusInfos.Create();
			foreach (var (task, config) in tasks)
			{
				if (config.Group != group || activity.IsTaskBonused(task) || !activity.IsTaskFinish(task))
				{
					continue;
				}

				activity.SetTaskBonused(task);
				bonus.Add(config.GetBonusInfos());
				LogTask(role, activity, task, false);
			}

			if (bonus.IsEmpty)
			{
				return Activity.Message.AllBonused;
			}

			role.GiveBonus(bonus.Export(), Name);
			return null;
		}

		/// <summary>
		/// 一键领取一组已完成未领取的分享（跨天）任务奖励（CheckBonusShareTask 已检查）
		/// </summary>
		public virtual string DoBonusShareTaskAll(Role role, Activity activity, int group)
		{
			ActivityTaskConfigCategory category = activity.GetShareTaskCategory();
			if (category == null)
			{
				return Activity.Message.NoBonus;
			}

			BonusInfos bonus = BonusInfos.Create();
			foreach (ActivityTaskConfig config in category.Values)
			{
				// Whether a share task is finished is checked against GameWorld.I, using the ids
				// from the share task category.
				if (config.Group != group || activity.IsShareTaskBonused(config.Id) || !activity.IsShareTaskFinish(GameWorld.I, config.Id))
				{
					continue;
				}

				activity.SetShareTaskBonused(config.Id);
				bonus.Add(config.GetBonusInfos());
				LogTask(role, activity, config.Id, false);
			}

			if (bonus.IsEmpty)
			{
				return Activity.Message.AllBonused;
			}

			role.GiveBonus(bonus.Export(), Name);
			return null;
		}

		// **************************************************************** //
		// 过期补发

		/// <summary>
		/// 补发已达成未领取的档位
		/// </summary>
		protected virtual void DoExpiredBonus(Role role, Activity activity, bool expired = true)
		{
			var configs = activity.GetConfigs();
			if (configs == null)
			{
				return;
			}

			BonusInfos bonus = BonusInfos.Create();
			BonusInfos extra = null;
			foreach (var (no, config) in configs)
			{
				// Number 0 is skipped here, as it is in DoAutoBonus.
				if (no == 0 || activity.IsBonused(no) || !activity.IsFinish(no))
				{
					continue;
				}

				activity.SetBonused(no);
				bonus.Add(config.GetBonusInfos());
				// extra starts as null and is passed through BuildExtraBonus for each number. The
				// default returns it unchanged, so it stays null and DoExtraBonus gives nothing.
				extra = BuildExtraBonus(role, activity, config, extra);
			}

			var infos = bonus.Export();
			if (infos.Count > 0)
			{
				// The earned rewards are mailed, while any extra bonus is given directly. A single
				// log line records the payout with number 0.
				SendBonus(role, infos, expired);
				DoExtraBonus(role, activity, extra);
				LogToDB(role, activity, 0, expired, false);
			}
		}

		/// <summary>
		/// 补发已完成未领取的任务奖励
		/// </summary>
		protected virtual void DoExpiredTaskBonus(Role role, Activity activity, bool expired = true)
		{
			var tasks = activity.GetTasks();
			if (tasks == null)
			{
				return;
			}

			BonusInfos bonus = BonusInfos.Create();
			foreach (var (task, config) in tasks)
			{
				if (activity.IsTaskBonused(task) || !activity.IsTaskFinish(task))
				{
					continue;
				}

				activity.SetTaskBonused(task);
				bonus.Add(config.GetBonusInfos());
				LogTask(role, activity, task, expired);
			}

			// Unlike DoExpiredBonus, there is no extra bonus and no summary log line, because each
			// task was already logged in the loop.
			if (!bonus.IsEmpty)
			{
				SendBonus(role, bonus.Export(), expired);
			}
		}

		/// <summary>
		/// 额外奖励（默认没有：原样返回 bonus）；msg：需要提示
		/// </summary>
		protected virtual BonusInfos BuildExtraBonus(Role role, Activity activity, ActivityConfig config, BonusInfos bonus = null, bool msg = false)
		{
			return bonus;
		}

		protected virtual void DoExtraBonus(Role role, Activity activity, BonusInfos bonusInfos)
		{
			// A null or empty extra bonus gives nothing.
			if (bonusInfos != null && !bonusInfos.IsEmpty)
			{
				role.GiveBonus(bonusInfos.Export(), Name);
			}
		}

		/// <summary>
		/// 以邮件发送奖励（过期补发用过期邮件）
		/// </summary>
		protected void SendBonus(Role role, IList<BonusInfo> infos, bool expired = false)
		{
			// An expired payout uses the expired mail texts looked up by Name. Otherwise the texts
			// cached in Initialize are used.
			string title = expired ? ActivitiesConfig.GetMailExpiredTitle(Name) : MailTitle;
			string content = expired ? ActivitiesConfig.GetMailExpiredContent(Name) : MailContent;
			Mail.Personal.Create(title, content)
				.SetAttach(infos, Name)
				.Post(role.Guid);
		}

		// **************************************************************** //
		// 日志

		protected void LogToDB(Role role, Activity activity, int no, bool expired, bool vip)
		{
			LogUtil.LogActivity(role, activity.ID, no, expired, vip);
		}

		protected void LogTask(Role role, Activity activity, int task, bool expired, bool vip = false)
		{
			LogUtil.LogActivityTask(role, activity.ID, task, expired, vip);
		}
	}
}
