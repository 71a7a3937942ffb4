/*
 * Holds a role's activities, keyed by activity ID as a string and saved under
 * RedisConst.KEY_USER_ACTIVITY. Child entities come from the static Creator, and int lookups
 * convert the ID with ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
	/// <summary>
	/// 角色的运营活动（键为活动ID）；活动实体由 Creator（ActivityComponent 加载时设置）按配置类型构造
	/// </summary>
	public class ActivityContainer : IRoleContainer
	{
		public static Func<ActivityContainer, string, DData, Activity> Creator;

		public override string DataKey => RedisConst.KEY_USER_ACTIVITY;

		public ActivityContainer(DDomain domain, DData db) : base(domain, db, true, true)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			// With no Creator set, every child comes back null.
			return Creator?.Invoke(this, index, entityDB);
		}

		public new IEnumerable<Activity> Values => base.Values.Cast<Activity>();

		public Activity Get(int id) => Query<Activity>(id.ToString());

		public Activity Get(string index) => Query<Activity>(index);

		public T Get<T>(int id) where T : Activity => Query<T>(id.ToString());

		public bool Contains(int id) => Query(id.ToString()) != null;

		public bool Contains(string index) => Query(index) != null;

		/// <summary>
		/// 移除并返回该活动（没有则为 null）
		/// </summary>
		public new Activity Remove(string index)
		{
			// Fetched before the base removal so the removed activity can still be returned.
			Activity activity = Get(index);
			base.Remove(index);
			return activity;
		}
	}
}
