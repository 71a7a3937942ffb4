/*
 * Schedules a zone-wide theme activity from its config and passes its start, reload, stop and step
 * events to subclass hooks; none of the shown code keeps per-role records. Initialize only copies
 * the config's identity. Start must follow it: Start calls OnInitialized, builds the TimeScheduler
 * and, when runInitEvent is false, runs the reload hook itself. AZoneThemeModuleHandler starts and
 * stops a shared ThemeModule for each period. AZoneThemeDomainHandler binds the zone data stored
 * under the activity ID, loads it in LoadAsync, clears it on Reset and starts its timer after
 * scheduling and at each start.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 战区主题活动处理者：按配置调度活动时间（同 AAreaThemeHandler）。
	/// 拥有数据的继承 AZoneThemeDomainHandler，使用主题模块的继承 AZoneThemeModuleHandler
	/// </summary>
	public abstract partial class AZoneThemeHandler : IZoneThemeHandler
	{
		// **************************************************************** //

		public ThemesConfig Config;

		// **************************************************************** //

		public override bool IsOpening()
		{
			return Scheduler.IsOpening && !Config.Disable;
		}

		public override bool IsWorking => IsOpening();

		public void Initialize(ThemesConfig config)
		{
			Config = config;
			ID = config.Id;
			Name = config.GetName();
			ThemeId = config.ThemeId;
			Index = ID.ToString();
		}

		protected virtual void OnInitialized()
		{
			// A class that derives directly from this one fails here when Start runs. Both derived
			// kinds below override this method.
			throw new NotSupportedException("不要直接继承该类，拥有数据的请继承AZoneThemeDomainHandler，使用主题模块的请继承AZoneThemeModuleHandler");
		}

		public override void Start(bool runInitEvent)
		{
			// OnInitialized runs before the scheduler exists, so it may bind data or modules but
			// must not use Scheduler.
			OnInitialized();

			Scheduler = TimeScheduler.Create(Name);

			switch (Config.OpenType)
			{
				case 1:
				case 2:
					Log.Error($"不支持活动开启类型：{Config.OpenType}");
					break;
				default:
					{
						var startTime = Config.StartTime;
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
			.Start(runInitEvent);
			OnScheduled(runInitEvent);

			// When Start is told not to run its init event, OnReloadEvent runs instead. This lets
			// a module handler resume a period that is already open.
			if (!runInitEvent)
			{
				OnReloadEvent(Scheduler);
			}
		}

		protected virtual void OnScheduled(bool runInitEvent) { }

		public override ETTask LoadAsync()
		{
			return ETTask.CompletedTask;
		}

		// **************************************************************** //

		public override void Reset()
		{
			OnReset(Scheduler);
			Scheduler?.Reset();
			Log.EventYellow($"重置战区主题活动({Name}/{ID}) ！！");
		}

		protected string GetTimeDesc(long time)
		{
			return DateMgr.Game.GetTimeDesc(time, "yyyy-MM-dd HH:mm:ss");
		}

		// **************************************************************** //

		protected virtual void OnStart(TimeScheduler scheduler) { }

		protected virtual void OnReload(TimeScheduler scheduler) { }

		protected virtual void OnStop(TimeScheduler scheduler) { }

		protected virtual void OnStep(TimeScheduler scheduler) { }

		protected virtual void OnReset(TimeScheduler scheduler) { }

		// **************************************************************** //

		private void OnStartEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[Z{scheduler.StartTimeDesc}] 战区主题活动({Name}/{ID}) 开启！！");
			OnStart(scheduler);
		}

		private void OnReloadEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[Z{scheduler.StartTimeDesc}] 战区主题活动({Name}/{ID}) 重载！！");
			OnReload(scheduler);
		}

		private void OnStopEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[Z{scheduler.StartTimeDesc}] 战区主题活动({Name}/{ID}) 结束！！");
			OnStop(scheduler);
		}

		private void OnStepEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[Z{scheduler.StartTimeDesc}] 战区主题活动({Name}/{ID}) 更新！！");
			OnStep(scheduler);
		}
	}

	/// <summary>
	/// 使用主题模块（ZoneThemeComponent.Modules 中名为 ModuleName 的模块）的战区主题：
	/// 活动开启（或重载）时本期数据成为进行中的数据，结束时不再进行
	/// </summary>
	public abstract class AZoneThemeModuleHandler<T> : AZoneThemeHandler where T : ThemeModule
	{
		public T Module { get; protected set; }

		protected abstract string ModuleName { get; }

		protected override void OnInitialized()
		{
			// If the module has another type, the as cast leaves Module null.
			Module = SingleComponent<ZoneThemeComponent>.Instance.Modules[ModuleName] as T;
		}

		protected override void OnStart(TimeScheduler scheduler)
		{
			StartModule();
		}

		protected override void OnReload(TimeScheduler scheduler)
		{
			// Reload resumes the module only while the activity is open. A closed period stays
			// stopped.
			if (IsOpening())
			{
				StartModule();
			}
		}

		protected override void OnStop(TimeScheduler scheduler)
		{
			Module.Stop(ID);
		}

		private void StartModule()
		{
			// OnStartModule runs only after Module.Start, on a start event and on a reload alike.
			Module.Start(ID, StartTime);
			OnStartModule();
		}

		/// <summary>
		/// 本期数据已进行中
		/// </summary>
		protected virtual void OnStartModule() { }
	}

	/// <summary>
	/// 拥有玩法数据（ZoneThemeComponent 按活动ID保存的 T）的战区主题
	/// </summary>
	public abstract class AZoneThemeDomainHandler<T> : AZoneThemeHandler where T : ZoneGameplayDomain, new()
	{
		public T Domain { get; protected set; }

		protected override void OnInitialized()
		{
			Domain = SingleComponent<ZoneThemeComponent>.Instance.GetData<T>(ID);
		}

		public override ETTask LoadAsync()
		{
			return SingleComponent<ZoneThemeComponent>.Instance.LoadDataAsync<T>(ID);
		}

		public override void Reset()
		{
			// Data is cleared before the base reset runs OnReset and resets the scheduler.
			Domain?.Clear();
			base.Reset();
		}

		protected override void OnScheduled(bool runInitEvent)
		{
			// StartTimer can run more than once: after scheduling and again at each start event.
			StartTimer();
		}

		protected override void OnStart(TimeScheduler scheduler)
		{
			StartTimer();
		}

		protected virtual void StartTimer() { }
	}
}
