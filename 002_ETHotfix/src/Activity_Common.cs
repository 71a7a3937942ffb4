namespace ETHotfix
{
	/// <summary>
	/// 没有配置处理者的运营活动用的处理者（通用做法见 AActivityHandler）
	/// </summary>
	public class Activity_Common : AActivityHandler
	{
	}
}
