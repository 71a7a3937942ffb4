using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rest of ZodiacAttrConfig: the level's task, checked on the role's task progress.
	/// </summary>
	public partial class ZodiacAttrConfig
	{
		/// <summary>
		/// The level's task is done for the job: its progress (task type Task, the job as argument,
		/// as the other task tables read GetTaskProg) reaches TaskNum; a level without task passes.
		/// </summary>
		public bool CheckAttrTask(Player player, UnitJob job)
		{
			return Task <= 0 || player.Role.GetTaskProg(Task, (int)job) >= TaskNum;
		}
	}
}
