/*
 * Group-task theme that overrides NoResetGroupTask to true and is otherwise unchanged.
 */
namespace ETModel
{
	public class ThemeCampTask : ThemeGroupTask
	{
		public override bool NoResetGroupTask => true;

		public ThemeCampTask(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
