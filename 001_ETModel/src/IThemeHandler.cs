namespace ETModel
{
	/// <summary>
	/// 主题活动处理者（ThemeComponent 按活动ID持有，由 Hotfix 的 AThemeHandler 实现）
	/// </summary>
	public abstract class IThemeHandler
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
		/// 活动开始时间（调度器的开始时间为负时为 0）
		/// </summary>
		public long StartTime => Scheduler.StartTime < 0 ? 0L : Scheduler.StartTime;

		/// <summary>
		/// 活动结束时间
		/// </summary>
		public long EndTime => Scheduler.EndTime;

		/// <summary>
		/// 资源回收：先释放调度器，再调用子类
		/// </summary>
		public void Dispose()
		{
			Scheduler?.Dispose();
			OnDispose();
		}

		protected virtual void OnDispose()
		{
		}

		public abstract bool IsOpening();

		/// <summary>
		/// 为角色同步（开启/关闭）本活动
		/// </summary>
		public abstract void Sync(Role role);

		/// <summary>
		/// 对角色结束本活动
		/// </summary>
		public abstract void Stop(Role role, Theme theme);

		public abstract string DoBonus(Role role, int no);

		public abstract string DoBuy(Role role, int no, int num);

		public abstract string DoBonusTask(Role role, int task);

		public abstract string DoBonusTasks(Role role);

		public abstract string DoBonusGroupTasks(Role role, int group);
	}
}
