/*
 * Runs one theme activity for the roles of this server. Initialize copies the config's identity
 * and builds a TimeScheduler from the config's times. The scheduler's start, end and step events
 * each call a subclass hook and then send Sync to the online roles through PlayerComponent.
 * Sync(role) brings one role's Theme record in line with the current period: it opens the record,
 * catches up missed steps, or stops it when the activity is closed. The claim, shop and task
 * methods read that record and return an error key, or null on success. The expired-bonus helpers
 * mail rewards that were earned but never claimed.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 主题活动处理者：按配置调度活动时间（同 AAreaThemeHandler），活动开启、更新（Step）、结束时为在线角色同步其主题实体；
	/// 角色进入世界时由 ThemeComponent 同步。领奖、购买、过期补发的通用做法在此，子类按玩法重写
	/// </summary>
	public abstract class AThemeHandler : IThemeHandler
	{
		// **************************************************************** //

		public ThemesConfig Config;

		public int ThemeId { get; protected set; }

		protected string MailTitle { get; set; }
		protected string MailContent { get; set; }

		// **************************************************************** //

		public override bool IsOpening()
		{
			// Scheduler stays null until Initialize creates it, so an uninitialized handler counts
			// as closed. A disabled config closes the activity even while its schedule is open.
			return Scheduler != null && Scheduler.IsOpening && !Config.Disable;
		}

		/// <summary>
		/// ThemeComponent 加载处理者时调用；重载（reload）时为在线角色重新同步
		/// </summary>
		public void Initialize(ThemesConfig config, bool reload)
		{
			Config = config;
			ID = config.Id;
			Name = config.GetName();
			ThemeId = config.ThemeId;
			// Index, the ID as a string, is the key of the role's Theme record in role.GetTheme
			// and role.Themes.New.
			Index = ID.ToString();
			MailTitle = ActivitiesConfig.GetMailTitle(Name);
			MailContent = ActivitiesConfig.GetMailContent(Name);

			// Runs before the scheduler exists, so OnInitialized must not touch Scheduler.
			OnInitialized();

			// Each call to Initialize assigns a new scheduler, so a reload schedules again from
			// the config.
			Scheduler = TimeScheduler.Create(Name);
			switch (Config.OpenType)
			{
				// Open types 1 and 2 only log an error. No times are set on the scheduler for
				// them, and it is still started below.
				case 1:
				case 2:
					Log.Error($"不支持活动开启类型：{Config.OpenType}");
					break;
				default:
					{
						var startTime = Config.StartTime;
						// A StartTime of 0 means the start of the current game day, so the period
						// begins on the day the config is loaded.
						if (startTime == 0) startTime = DateMgr.Game.GetDayStartTime();
						Scheduler.SetTime(startTime, Config.EndTime)
							.SetDuration(Config.Duration, Config.DurationUnit)
							.SetInterval(Config.Interval, Config.IntervalUnit)
							.SetStep(Config.GetStep(), Config.GetStepUnit())
							.SetLoops(Config.Loops);
					}
					break;
			}

			Scheduler.AddStartEvent(OnStartEvent)
			.AddEndEvent(OnStopEvent)
			.AddStepEvent(OnStepEvent)
			.Start(false);
			// Refreshed after Start, so the component reads this handler while its scheduler is
			// running.
			SingleComponent<ThemeComponent>.Instance.RefreshState(this);
			OnScheduled(reload);

			if (reload)
			{
				SyncAll();
			}
		}

		protected virtual void OnInitialized() { }

		protected virtual void OnScheduled(bool runInitEvent) { }

		public virtual void Reset()
		{
			// The subclass hook runs before the scheduler is reset, so it still sees the ending
			// period's scheduler.
			OnReset(Scheduler);
			Scheduler?.Reset();
			SingleComponent<ThemeComponent>.Instance.RefreshState(this);
			Log.EventYellow($"重置主题活动({Name}/{ID}) ！！");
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
			Log.EventBlue($"[{scheduler.StartTimeDesc}] 主题活动({Name}/{ID}) 开启！！");
			// The component state is refreshed before OnStart and the role sync run.
			SingleComponent<ThemeComponent>.Instance.RefreshState(this);
			OnStart(scheduler);
			SyncAll();
		}

		private void OnStopEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[{scheduler.StartTimeDesc}] 主题活动({Name}/{ID}) 结束！！");
			SingleComponent<ThemeComponent>.Instance.RefreshState(this);
			OnStop(scheduler);
			// SyncAll runs last. While IsOpening reports false, Sync stops each role's record.
			SyncAll();
		}

		private void OnStepEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[{scheduler.StartTimeDesc}] 主题活动({Name}/{ID}) 更新！！");
			// The state is not refreshed here. SyncAll lets Sync raise each role's Step up to
			// GetStep.
			OnStep(scheduler);
			SyncAll();
		}

		private void SyncAll()
		{
			// The ?. skips the broadcast when no PlayerComponent instance exists.
			SingleComponent<PlayerComponent>.Instance?.BroadcastAction(Sync, Name);
		}

		// **************************************************************** //
		// 角色事件

		/// <summary>
		/// 角色的本期主题开启
		/// </summary>
		protected virtual void OnOpen(Role role, Theme theme) { }

		/// <summary>
		/// 角色的本期主题结束（移除之前）
		/// </summary>
		protected virtual void OnClose(Role role, Theme theme) { }

		/// <summary>
		/// 角色的主题进入下一个 Step（theme.Step 已更新）
		/// </summary>
		protected virtual void OnStep(Role role, Theme theme) { }

		/// <summary>
		/// 同步时对角色的玩法模块的处理
		/// </summary>
		protected virtual void SyncModule(Role role) { }

		/// <summary>
		/// 开启中：没有本期主题（或主题属于别的一期）且角色满足条件时开启本期，再补上经过的 Step；
		/// 未开启：结束角色的主题
		/// </summary>
		public override void Sync(Role role)
		{
			// This runs on every sync and on every scheduler event, so repeating it is harmless. A
			// role already on the current period and step only gets SyncModule.
			Theme theme = role.GetTheme(Index);
			if (!IsOpening())
			{
				if (theme != null)
				{
					Stop(role, theme);
				}
				return;
			}

			// A record with a different StartTime is from an earlier period. It is closed and
			// removed, and a fresh one is opened below if the role qualifies.
			if (theme != null && theme.StartTime != StartTime)
			{
				Stop(role, theme);
				theme = null;
			}

			if (theme == null)
			{
				// A locked role gets no record and no SyncModule call.
				if (!Config.IsUnlock(role))
				{
					return;
				}
				// If New returns something that is not a Theme, the cast gives null and the role
				// is skipped.
				theme = role.Themes.New(Index, null) as Theme;
				if (theme == null)
				{
					return;
				}
				// The StartTime comparison above relies on these copied times at the next sync.
				theme.StartTime = StartTime;
				theme.EndTime = EndTime;
				OnOpen(role, theme);
			}

			// Steps are replayed one at a time so OnStep fires for each missed step. For example,
			// a record at Step 1 when GetStep returns 3 gets OnStep at Step 2, then at 3.
			int step = GetStep();
			while (theme.Step < step)
			{
				theme.Step++;
				OnStep(role, theme);
			}

			SyncModule(role);
		}

		/// <summary>
		/// 本期开始以来经过的 Step 数（没有 Step 时为 0）
		/// </summary>
		protected int GetStep()
		{
			int step = Config.GetStep();
			// With no step size, or no start time yet, there are no steps.
			if (step <= 0 || StartTime <= 0)
			{
				return 0;
			}
			return DateMgr.Game.GetPeriods(StartTime, step, Config.GetStepUnit());
		}

		public override void Stop(Role role, Theme theme)
		{
			// OnClose runs before removal so the subclass can still read the record. Sync calls
			// Stop both when the activity closes and when a record is from an earlier period.
			OnClose(role, theme);
			role.RemoveTheme(theme);
		}

		/// <summary>
		/// 主题属于本服开启的活动（配置未禁用且开始时间在本服的开放区间内）时才补发过期奖励
		/// </summary>
		protected bool IsServerActivated(Theme theme)
		{
			// A record with no start time never qualifies.
			return theme.StartTime > 0 && Config.IsEnable(theme.StartTime);
		}

		// **************************************************************** //
		// 领奖与购买

		public override string DoBonus(Role role, int no)
		{
			// Checks run in a fixed order and the first failure's key is returned: no record,
			// unknown number, already claimed, not finished.
			Theme theme = role.GetTheme(Index);
			if (theme == null)
			{
				return "Activity_Expired";
			}

			var config = theme.GetConfig(no);
			if (config == null)
			{
				return "Bonus_NotFound";
			}

			if (theme.IsBonused(no))
			{
				return "Bonus_Received";
			}

			if (!theme.IsFinish(no))
			{
				return "Bonus_NotFinish";
			}

			// The claim is marked before the reward is given, so a repeated call gets
			// Bonus_Received.
			theme.SetBonused(no, true);
			role.GiveBonus(config.GetBonusInfos(), Name);
			LogToDB(role, no);
			return null;
		}

		public override string DoBuy(Role role, int no, int num)
		{
			return DoShop(role, no, num);
		}

		/// <summary>
		/// 兑换：扣 num 份消耗，给 num 份奖励，记录兑换次数
		/// </summary>
		public virtual string DoShop(Role role, int no, int num = 1)
		{
			Theme theme = role.GetTheme(Index);
			if (theme == null)
			{
				return "Activity_Expired";
			}

			var config = theme.GetConfig(no);
			if (config == null)
			{
				return "Data_Error";
			}

			// Costs are paired by index. Entries beyond the shorter array are ignored, and a null
			// array means no cost.
			int[] costItems = config.CostItems;
			int[] costNums = config.CostNums;
			if (costItems != null && costNums != null)
			{
				for (int i = 0; i < costItems.Length && i < costNums.Length; i++)
				{
					// Costs and rewards are both scaled by num. For example, a cost of 10 of an
					// item with num 3 takes 30.
					role.Cost(costItems[i], costNums[i] * num, Name);
				}
			}
			foreach (var bonus in config.GetBonusInfos())
			{
				role.GiveBonus(bonus.ClassId, bonus.Amount * num, Name);
			}
			// Purchases are counted on the record under the row's number, num at a time.
			theme.AddProgress(no, num);
			LogToDB(role, no);
			return null;
		}

		public virtual string DoBuyScore(Role role, int num)
		{
			// Score buying is refused unless a subclass overrides it.
			return "Data_Error";
		}

		public override string DoBonusTask(Role role, int task)
		{
			Theme theme = role.GetTheme(Index);
			if (theme == null)
			{
				return "Activity_Expired";
			}

			var config = theme.GetTaskConfig(task);
			// An unknown, already claimed or unfinished task all return the same key.
			if (config == null || theme.IsTaskBonused(task) || !theme.IsTaskFinish(task))
			{
				return "Data_Error";
			}

			theme.SetTaskBonused(task, true);
			role.GiveBonus(config.GetBonusInfos(), Name);
			LogTask(role, task);
			return null;
		}

		public override string DoBonusTasks(Role role)
		{
			Theme theme = role.GetTheme(Index);
			if (theme == null)
			{
				return "Activity_Expired";
			}

			var tasks = theme.GetTasks();
			if (tasks != null)
			{
				// Success is returned even when nothing could be claimed or the role has no tasks.
				GiveTaskBonus(role, theme, tasks.Values);
			}
			return null;
		}

		public override string DoBonusGroupTasks(Role role, int group)
		{
			Theme theme = role.GetTheme(Index);
			if (theme == null)
			{
				return "Activity_Expired";
			}

			// A null category leaves tasks null, and nothing is given.
			var tasks = theme.GetTaskCategory()?.GetTasks(group);
			if (tasks != null)
			{
				GiveTaskBonus(role, theme, tasks);
			}
			return null;
		}

		/// <summary>
		/// 一次发放已完成未领取的（非免费）任务奖励
		/// </summary>
		private void GiveTaskBonus(Role role, Theme theme, IEnumerable<ThemeTaskConfig> tasks)
		{
			var infos = BonusInfos.Create();
			foreach (ThemeTaskConfig config in tasks)
			{
				// Free tasks are left out. Each claimable task is marked and logged before its
				// rewards join the batch, and the batch goes out in one GiveBonus.
				if (!config.IsFree && !theme.IsTaskBonused(config.Id) && theme.IsTaskFinish(config.Id))
				{
					theme.SetTaskBonused(config.Id, true);
					LogTask(role, config.Id);
					infos.Add(config.GetBonusInfos());
				}
			}

			if (!infos.IsEmpty)
			{
				role.GiveBonus(infos.Export(), Name);
			}
		}

		// **************************************************************** //
		// 过期补发

		/// <summary>
		/// 补发已达成未领取的奖励
		/// </summary>
		protected virtual void DoExpiredBonus(Role role, Theme theme, bool expired = true)
		{
			var configs = theme.GetConfigs();
			if (configs == null)
			{
				return;
			}

			var infos = BonusInfos.Create();
			foreach (var (no, config) in configs)
			{
				// This picks the same rows DoBonus would accept. It gathers all of them into one
				// mail instead of giving items directly.
				if (theme.IsBonused(no) || !theme.IsFinish(no))
				{
					continue;
				}

				theme.SetBonused(no, true);
				// Logged with the given expired flag and vip false.
				LogToDB(role, no, expired, false);
				infos.Add(config.GetBonusInfos());
			}

			if (!infos.IsEmpty)
			{
				SendBonus(role, theme, infos.Export(), expired);
			}
		}

		/// <summary>
		/// 补发已完成未领取的（非免费）任务奖励
		/// </summary>
		protected virtual void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
		{
			var tasks = theme.GetTasks();
			if (tasks == null)
			{
				return;
			}

			var infos = BonusInfos.Create();
			foreach (var (task, config) in tasks)
			{
				// This mirrors GiveTaskBonus: free, claimed and unfinished tasks are skipped. The
				// rewards are mailed instead of given.
				if (config.IsFree || theme.IsTaskBonused(task) || !theme.IsTaskFinish(task))
				{
					continue;
				}

				theme.SetTaskBonused(task, true);
				LogTask(role, task, expired, false);
				infos.Add(config.GetBonusInfos());
			}

			if (!infos.IsEmpty)
			{
				SendBonus(role, theme, infos.Export(), expired);
			}
		}

		/// <summary>
		/// 额外奖励（默认没有）
		/// </summary>
		protected virtual BonusInfos BuildExtraBonus(Role role, Theme theme, ThemeConfig config)
		{
			return null;
		}

		protected void DoExtraBonus(Role role, Theme theme, BonusInfos extra)
		{
			// Null or empty extras give nothing.
			if (extra != null && !extra.IsEmpty)
			{
				role.GiveBonus(extra.Export(), Name);
			}
		}

		/// <summary>
		/// 以邮件发送奖励（过期补发用过期邮件）
		/// </summary>
		protected void SendBonus(Role role, Theme theme, IList<BonusInfo> infos, bool expired = false)
		{
			// The expired flag selects the expired-mail texts. Otherwise the texts looked up in
			// Initialize are used.
			string title = expired ? ActivitiesConfig.GetMailExpiredTitle(Name) : MailTitle;
			string content = expired ? ActivitiesConfig.GetMailExpiredContent(Name) : MailContent;
			Mail.Personal.Create(title, content)
				.SetAttach(infos, Name)
				.Post(role.Guid);
		}

		// **************************************************************** //
		// 任务

		/// <summary>
		/// 任务进度（ThemeComponent.TaskReceivers）：本期主题中任务类型相同、参数相符的任务各加进度
		/// </summary>
		protected void AddTaskProgress(Role role, int taskId, int value, int taskArg)
		{
			Theme theme = role.GetTheme(Index);
			// A role with no record, or a record with no tasks, counts nothing.
			var tasks = theme?.GetTasks();
			if (tasks == null)
			{
				return;
			}

			foreach (var (no, config) in tasks)
			{
				// Every matching task advances, so one event can count toward several tasks of the
				// same type.
				if (config.TaskId == taskId && IsTaskArgMatch(config.Task, config.TaskArg, taskArg))
				{
					theme.AddTaskProgress(no, value);
				}
			}
		}

		/// <summary>
		/// 任务参数：ArgType 1 相等，2 不大于，3 不小于任务的参数，其它不限
		/// </summary>
		protected static bool IsTaskArgMatch(ThemeTaskPoolConfig pool, int arg, int taskArg)
		{
			// A null pool counts as type 0 and matches any argument. For example, with type 2 and
			// a task arg of 5, events with 5 or less match.
			switch (pool?.ArgType ?? 0)
			{
				case 1:
					return taskArg == arg;
				case 2:
					return taskArg <= arg;
				case 3:
					return taskArg >= arg;
				default:
					return true;
			}
		}

		// **************************************************************** //
		// 日志

		protected void LogToDB(Role role, int no, bool expired = false, bool vip = false)
		{
			// Both log helpers pass the role's Player and this handler's ID, along with the row or
			// task number.
			LogUtil.LogTheme(role.Player, ID, no, expired, vip);
		}

		protected void LogTask(Role role, int task, bool expired = false, bool vip = false)
		{
			LogUtil.LogThemeTask(role.Player, ID, task, expired, vip);
		}
	}
}
