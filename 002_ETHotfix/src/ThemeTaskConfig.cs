using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme task tables.
	/// </summary>
	public class ThemeTaskConfigCategory : ACategory<ThemeTaskConfig>
	{
	}

	/// <summary>
	/// The base of the theme task rows; a row class overrides the columns its table holds.
	/// </summary>
	public class ThemeTaskConfig : IConfig
	{
		public virtual int No { get; protected set; }
		public virtual int Group { get; protected set; }
		public virtual int Reset { get; protected set; }
		public virtual int Cond { get; protected set; }
		public virtual int TaskId { get; protected set; }
		public virtual int TaskArg { get; protected set; }

		/// <summary>
		/// The pool row of this task's TaskId.
		/// </summary>
		public ThemeTaskPoolConfig Task => ThemeTaskPoolConfigCategory.Instance.Get(TaskId);
	}
}
