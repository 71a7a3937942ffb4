using System.Collections.Generic;
using System.Reflection;

namespace ETModel
{
	/// <summary>
	/// 运营活动管理：活动处理者、开启中的活动与活动实体的构造器
	/// </summary>
	public class ActivityComponent : SingleComponent<ActivityComponent>
	{
		/// <summary>
		/// 活动处理者集（键为活动ID）
		/// </summary>
		public Dictionary<int, IActivityHandler> Handlers = new Dictionary<int, IActivityHandler>();

		/// <summary>
		/// 开启中的活动
		/// </summary>
		public Dictionary<int, IActivityHandler> Opening = new Dictionary<int, IActivityHandler>();

		/// <summary>
		/// 活动实体构造器（键为实体类型名，参数为 container, index, entityDB）
		/// </summary>
		public Dictionary<string, ConstructorInfo> Constructors = new Dictionary<string, ConstructorInfo>();
	}
}
