/*
 * Holds a role's themes under the user theme Redis key. Each child entity is built by the static
 * Creator delegate. The Get and Contains overloads turn an integer ID into its decimal text before
 * querying, so Get(7) and Get("7") find the same theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
	/// <summary>
	/// 角色的主题活动（键为活动ID）；主题实体由 Creator（ThemeComponent 加载时设置）按配置类型构造
	/// </summary>
	public class ThemeContainer : IRoleContainer
	{
		public static Func<ThemeContainer, string, DData, Theme> Creator;

		public override string DataKey => RedisConst.KEY_USER_THEME;

		public ThemeContainer(DDomain domain, DData db) : base(domain, db, true, true)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			// When Creator has not been set, the null-conditional call returns null instead of
			// throwing.
			return Creator?.Invoke(this, index, entityDB);
		}

		public new IEnumerable<Theme> Values => base.Values.Cast<Theme>();

		public Theme Get(int id) => Query<Theme>(id.ToString());

		public Theme Get(string index) => Query<Theme>(index);

		public T Get<T>(int id) where T : Theme => Query<T>(id.ToString());

		public bool Contains(int id) => Query(id.ToString()) != null;

		public bool Contains(string index) => Query(index) != null;
	}
}
