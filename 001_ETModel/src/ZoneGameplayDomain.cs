namespace ETModel
{
	/// <summary>
	/// 天域玩法数据（一个天域主题活动的玩法，按活动ID保存）
	/// </summary>
	public abstract class ZoneGameplayDomain : GameplayDomain
	{
		protected ZoneGameplayDomain(string name) : base(name)
		{
		}
	}
}
