/*
 * Handles message 6056, a single score draw that costs 1000 accumulated score and is open from
 * charge level 3 upward.
 */
using ETModel;

namespace ETHotfix
{
	[RoleCommand(6056, needLock: true)]
	public class CMD_DRAW_SCORE_START : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6056;
		}

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			if (role.Charge.Level < 3)
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}
			if (role.DrawInfo.AccuScore < 1000)
			{
				return ResponseUtil.CommonError("Draw_DrawAccu_Cost");
			}
			// The score is deducted before the draw runs.
			role.DrawInfo.AccuScore -= 1000;
            DrawParam drawParam = new DrawParam(0, 0);
			drawParam.SetExtra(60, HornType.None);
			// Two pity counters with guards 15 and 45 are read from DrawInfo and written back
			// after TryDraw advances them through the ref parameter.
			drawParam.OrangeSSGuard = 15;
			drawParam.OrangeSSTimes = role.DrawInfo.GuardScoreSSTimes;
			drawParam.OrangeSSSGuard = 45;
			drawParam.OrangeSSSTimes = role.DrawInfo.GuardScoreSSSTimes;
			DData result = role.TryDraw(DrawType.Score, 1, ref drawParam, "积分招募");
			role.DrawInfo.GuardScoreSSTimes = drawParam.OrangeSSTimes;
			role.DrawInfo.GuardScoreSSSTimes = drawParam.OrangeSSSTimes;
			return result;
		}
	}
}
