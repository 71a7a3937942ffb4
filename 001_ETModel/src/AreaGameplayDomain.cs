namespace ETModel
{
	/// <summary>
	/// 区域玩法数据（一个区域服务的玩法，按服务ID保存）
	/// </summary>
	public abstract class AreaGameplayDomain : GameplayDomain
	{
		protected AreaGameplayDomain(string name) : base(name)
		{
		}
	}
}
