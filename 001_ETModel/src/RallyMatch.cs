/*
 * Match group-task theme with a join counter and two static fragment values, Weaken over 0m and
 * Arena over 0k. It also declares a role count of 7 and a maximum arena of 75.
 */
namespace ETModel
{
	public class RallyMatch : ThemeGroupTask
	{
		public const int MATCHROLECOUNT = 7;
		public const int MaxArena = 75;
		public static readonly FragmentValue32 Weaken = new FragmentValue32("0m", 10);
		public static readonly FragmentValue32 Arena = new FragmentValue32("0k", 5);

		public int JoinTimes
		{
			get
			{
				return this.GetInt("jt");
			}
			set
			{
				this.SetInt("jt", value);
			}
		}

		public RallyMatch(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
			// Switches the base's progress storage to s_ProgValue6. RallySingleMatch inherits this
			// choice.
			ProgFragValue = s_ProgValue6;
		} 
	}
}
