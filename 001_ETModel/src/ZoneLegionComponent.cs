using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 军团数据
	/// </summary>
	public class ZoneLegionComponent : SingleComponent<ZoneLegionComponent>
	{
		/// <summary>
		/// 数据集
		/// </summary>
		public Dictionary<string, DData> Datas = new Dictionary<string, DData>();
	}
}/// namespace ETModel
