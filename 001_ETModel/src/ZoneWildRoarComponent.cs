using System;

namespace ETModel
{
	/// <summary>
	/// 野俣咆哮赛
	/// </summary>
	public class ZoneWildRoarComponent : SingleComponent<ZoneWildRoarComponent>
	{
		/// <summary>
		/// 数据管理
		/// </summary>
		public ZoneWildRoarData Data;

		/// <summary>
		/// 流程调度
		/// </summary>
		public ChainTimer Timer = null;

		/// <summary>
		/// 结算定时器ID
		/// </summary>
		public long SettlementId = 0;

		/// <summary>
		/// 结算者
		/// </summary>
		public string SettlementGuid = null;

		/// <summary>
		/// 结算回调
		/// </summary>
		public Action SettlementTimer = null;

		/// <summary>
		/// 收集结算
		/// </summary>
		public void ScanSettlement()
		{
			// This does nothing until SettlementTimer is assigned.
			SettlementTimer?.Invoke();
		}
		
		/// <summary>
		/// 销毁回收
		/// </summary>
		protected override void OnDisposed()
		{
			// The timer stops before Data is released, so settlement steps cannot run on disposed
			// data.
			Timer?.Dispose();
			Timer = null;
			Data?.Dispose();
			Data = null;
			base.OnDisposed();
		}
	}
}/// namespace ETModel
