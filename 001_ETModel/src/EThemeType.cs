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
	}
}
