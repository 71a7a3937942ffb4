namespace ETModel
{
	/// <summary>
	/// 红包服务: the red packets sent on this game server (RedPacketComponentSystem); the zone's ones are
	/// ZoneRedPacketComponent's.
	/// </summary>
	public class RedPacketComponent : SingleComponent<RedPacketComponent>
	{
		/// <summary>
		/// 数据库
		/// </summary>
		public RedPacket Data;

		/// <summary>
		/// 销毁回收
		/// </summary>
		protected override void OnDisposed()
		{
			Data?.Dispose();
			Data = null;
			base.OnDisposed();
		}
	}
}
