namespace ETHotfix
{
	/// <summary>
	/// Weekly task ids (Role.AddWeeklyTaskProg).
	/// </summary>
	public static class WeeklyTaskType
	{
		// Numbers guessed from the callers (LadderComponentSystem passes 2005 as a number).
		public const int Interact = 2006;
		public const int Unit_Develop = 2007;
	}
}
