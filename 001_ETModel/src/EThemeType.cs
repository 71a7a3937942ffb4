/*
 * Member values follow declaration order from zero, so inserting a member shifts the number of
 * every member after it.
 */
namespace ETModel
{
	/// <summary>
	/// 主题活动处理者的类型（与处理者类同名）
	/// </summary>
	public enum EThemeType
	{
		Theme_LevelVip,
		Theme_LimitedPassShop,
		Theme_LimitedPassTask,
		Theme_NewSpringSign,
		Theme_RallyRush,
		Theme_RallySingleMatch,
		// 限时通行证（Theme_LimitedPassTask 按它在同组中找通行证主题）；数值是按顺序的猜测（没有配置数据）
		Theme_LimitedPass,
	}
}
