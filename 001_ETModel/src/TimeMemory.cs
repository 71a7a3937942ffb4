namespace ETModel
{
	/// <summary>
	/// 时空碎片活动
	/// </summary>
	public class TimeMemory : Theme, IPlayRewardable
	{
		/// <summary>
		/// Adds no state; the reward behaviour comes from IPlayRewardable.
		/// </summary>
		public TimeMemory(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
			// Do nothing
		}
	}
}
