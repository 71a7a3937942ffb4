using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 命运竞技-杯赛架构
	/// </summary>
	public class ZoneDestinyArenaCupComponent : SingleComponent<ZoneDestinyArenaCupComponent>
	{
		/// <summary>
		/// 数据库
		/// </summary>
		public ZoneDestinyArenaCup Data;

		/// <summary>
		/// 流程调度
		/// </summary>
		public ChainTimer Timer = null;

		/// <summary>
		/// 投票计数器
		/// </summary>
		public Dictionary<int, Dictionary<int, int>> VoteCounters = new Dictionary<int, Dictionary<int, int>>();

		/// <summary>
		/// 销毁回收
		/// </summary>
		protected override void OnDisposed()
		{
			// The timer is disposed before the data, so no scheduled step fires against data that
			// has already been released.
			Timer?.Dispose();
			Timer = null;
			Data?.Dispose();
			Data = null;
			// VoteCounters is nulled after clearing, so any use after disposal fails at once and
			// does not read stale counts.
			VoteCounters?.Clear();
			VoteCounters = null;
			base.OnDisposed();
		}
	}
}/// namespace ETModel
