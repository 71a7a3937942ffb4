using System;

namespace ETModel
{
	/// <summary>
	/// 玩法活动事件处理者
	/// </summary>
	public abstract class IZoneThemeHandler
	{
		/// <summary>
		/// 活动时间调度器
		/// </summary>
		public TimeScheduler Scheduler = null;

		/// <summary>
		/// 活动ID
		/// </summary>
		public int ID { get; protected set; }

		/// <summary>
		/// 活动名称
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// 活动索引（唯一表示）
		/// </summary>
		public string Index { get; protected set; }

		/// <summary>
		/// 活动主题ID
		/// </summary>
		public int ThemeId { get; protected set; }

		/// <summary>
		/// 活动开始时间
		/// </summary>
		public long StartTime
		{
			get
			{
				// A negative scheduler start is reported as 0, so callers never see a negative
				// start time.
				if (Scheduler.StartTime < 0)
					return 0L;
				return Scheduler.StartTime;
			}
		}

		/// <summary>
		/// 活动结束时间
		/// </summary>
		public long EndTime => Scheduler.EndTime;

		/// <summary>
		/// 资源回收
		/// </summary>
		public void Dispose()
		{
			// Scheduler must be non-null here and in Reset; the scheduler is released before the
			// subclass hook runs.
			Scheduler.Dispose();
			OnDispose();
		}

		/// <summary>
		/// 重置
		/// </summary>
		public virtual void Reset()
		{
			// Reset acts only on the scheduler; overrides that add their own state should still
			// call this base.
			Scheduler.Reset();
		}

		/// <summary>
		/// 资源回收
		/// </summary>
		protected virtual void OnDispose()
		{
		}

		/// <summary>
		/// 活动是否正在进行
		/// </summary>
		public abstract bool IsWorking { get; }

		/// <summary>
		/// 是否可以开启活动
		/// </summary>
		/// <returns></returns>
		public abstract bool IsOpening();

		/// <summary>
		/// 打开活动
		/// </summary>
		/// <param name="runInitEvent"></param>
		public abstract void Start(bool runInitEvent);

		/// <summary>
		/// 动态加载
		/// </summary>
		public abstract ETTask LoadAsync();
	}
}/// namespace ETModel
