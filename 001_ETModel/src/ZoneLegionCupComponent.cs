namespace ETModel
{
	/// <summary>
	/// 军团赛车
	/// </summary>
	public class ZoneLegionCupComponent : SingleComponent<ZoneLegionCupComponent>
	{
		/// <summary>
		/// 数据管理
		/// </summary>
		public ZoneLegionCup Data;

		/// <summary>
		/// 流程调度
		/// </summary>
		public ChainTimer Timer = null;

		/// <summary>
		/// 销毁回收
		/// </summary>
		protected override void OnDisposed()
		{
			// The timer stops first so no flow step runs after Data is released; both fields are
			// then nulled.
			Timer?.Dispose();
			Timer = null;
			Data?.Dispose();
			Data = null;
			base.OnDisposed();
		}
	}
}/// namespace ETModel
