using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 全局排行榜
	/// </summary>
	public class ZoneRankComponent : SingleComponent<ZoneRankComponent>
	{
		/// <summary>
		/// Key排行榜ID，Value排行榜数据
		/// </summary>
		public Dictionary<int, IZoneRankHandler> Handlers = new Dictionary<int, IZoneRankHandler>();
	}
}/// namespace ETModel
