namespace ETModel
{
	/// <summary>
	/// 运营活动处理者（ActivityComponent 按活动ID持有，由 Hotfix 的 AActivityHandler 实现）
	/// </summary>
	public abstract class IActivityHandler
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

		public abstract void Reset();

		/// <summary>
		/// 为角色同步（开启/关闭）本活动
		/// </summary>
		public abstract void Sync(Role role);

		/// <summary>
		/// 对角色结束本活动
		/// </summary>
		public abstract void Stop(Role role, Activity activity);

		/// <summary>
		/// 角色为本活动充值到账后
		/// </summary>
		public abstract void OnCharged(Role role, Activity activity, int no);

		/// <summary>
		/// 角色手动重置本活动
		/// </summary>
		public abstract void DoReset(Role role, Activity activity);

		public abstract string DoBonus(Role role, int no);

		public abstract string DoBuy(Role role, int no);

		public abstract string DoBuyScore(Role role, int num);

		public abstract string DoBonusTask(Role role, int task);

		/// <summary>
		/// 每日重置前（服务器端）对角色的本活动的处理
		/// </summary>
		public virtual void OnDaily(Activity activity)
		{
		}
	}
}
