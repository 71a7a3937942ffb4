namespace ETModel
{
	/// <summary>
	/// 解压缩配置表
	/// </summary>
	public class ZoneMergeComponent : SingleComponent<ZoneMergeComponent>
	{
		
	}
}/// namespace ETModel
