using ETModel;

namespace ETHotfix
{
	public static partial class PlayerSystem
	{
		/// <summary>
		/// A player loaded only for a job (not connected) is recycled once the job is done.
		/// </summary>
		public static void RecycleIfInactive(this Player self, bool flush)
		{
			SingleComponent<PlayerComponent>.Instance.RecycleIfInactive(self, flush);
		}
	}
}
