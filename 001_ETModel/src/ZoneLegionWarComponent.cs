using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 军团战数据服务
	/// </summary>
	public class ZoneLegionWarComponent : SingleComponent<ZoneLegionWarComponent>
	{
		/// <summary>
		/// 数据
		/// </summary>
		public ZoneLegionWar Data;

		/// <summary>
		/// 流程调度
		/// </summary>
		public ChainTimer Timer = null;

		/// <summary>
		/// The strongholds held for a battle now (by guid), until it is balanced or fails.
		/// </summary>
		public HashSet<string> Locks = new HashSet<string>();

		/// <summary>
		/// 销毁回收
		/// </summary>
		protected override void OnDisposed()
		{
			// The timer is disposed before Data so no war step fires on released data.
			Timer?.Dispose();
			Timer = null;
			Data?.Dispose();
			Data = null;
			base.OnDisposed();
		}

		/// <summary>
		/// Data must be set before these lookups, because they read it without a null check.
		/// </summary>
		public LegionWarTeam GetTeam(string guid)
		{
			return Data.GetTeam(guid);
		}

		public LegionWarPoint GetPoint(string guid)
		{
			return Data.GetPoint(guid);
		}

		/// <summary>
		/// 获取某个军团拥有的据点
		/// </summary>
		/// <param name="legion"></param>
		public List<LegionWarPoint> GetLegionPoints(string legion)
		{
			// The result comes straight from Data.GetPoints for the given legion.
			return Data.GetPoints(legion);
		}
	}
}/// namespace ETModel
