using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 图集数据
	/// </summary>
	public class ZoneFigureComponent : SingleComponent<ZoneFigureComponent>
	{
		/// <summary>
		/// 任务管理器
		/// </summary>
		public ShareTask Task;

		/// <summary>
		/// 图集数据集
		/// </summary>
		public Dictionary<string, DData> Datas = new Dictionary<string, DData>(521);

		/// <summary>
		/// 根据距离建立差异数据
		/// </summary>
		public Dictionary<int, HashSet<string>> DistDatas = new Dictionary<int, HashSet<string>>();
	}
}/// namespace ETModel
