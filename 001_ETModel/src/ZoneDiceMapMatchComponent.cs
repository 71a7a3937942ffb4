namespace ETModel
{
	/// <summary>
	/// 掷骰玩法-对战赛
	/// </summary>
	public class ZoneDiceMapMatchComponent : SingleComponent<ZoneDiceMapMatchComponent>
	{
		/// <summary>
		/// 数据库
		/// </summary>
		public ZoneDiceMapMatch Data;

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
