/*
 * Stores the role's score for a unit on its local hero comment record and sends it to the remote
 * comment service with no text, turning a non-200 code into the service's message as an error.
 */
using ETModel;

namespace ETHotfix
{
	[Message(9602)]
	public class CMD_HEROCOMMENT_SCORE : RoleCommand
	{
		public override ushort GetMsgID() => 9602;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int unitId = args.QueryInt("id");
			int score = args.QueryInt("score");
			var comment = role.HeroComments.GetHeroComment(unitId, true);
			comment.Score = score;
			var result = await DA.SendHeroComment(unitId, role.Guid, role.Name, App.DistId, App.DistIdStr, score);
			if (result.QueryInt("code") != 200)
			{
				return ResponseUtil.CommonError(result.QueryString("message"));
			}

			return ResponseUtil.Success;
		}
	}
}
