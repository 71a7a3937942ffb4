namespace ETModel
{
	/// <summary>
	/// 世界管理服务
	/// </summary>
	public class ZoneWorldComponent : SingleComponent<ZoneWorldComponent>
	{
		/// <summary>
		/// 世界地图数据
		/// </summary>
		public ZoneWorld World;
	}
}/// namespace ETModel
