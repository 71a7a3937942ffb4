/*
 * A rank-task theme that overrides the step and close hooks with empty bodies.
 */
namespace ETHotfix
{
	public class Theme_MidAutumnStack : Theme_RankTask
	{
		protected override void OnStep(ETModel.Role role, ETModel.Theme theme)
		{
			//do noting
		}

		protected override void OnClose(ETModel.Role role, ETModel.Theme theme)
		{
			//do nothing
		}
	}
}
