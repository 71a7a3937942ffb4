namespace ETModel
{
	/// <summary>
	/// 天域红包服务
	/// </summary>
	public class ZoneRedPacketComponent : SingleComponent<ZoneRedPacketComponent>
	{
		/// <summary>
		/// 数据库
		/// </summary>
		public ZoneRedPacket Data;

		/// <summary>
		/// 销毁回收
		/// </summary>
		protected override void OnDisposed()
		{
			// Data is released and nulled before the base disposal runs.
			Data?.Dispose();
			Data = null;
			base.OnDisposed();
		}
	}
}/// namespace ETModel
