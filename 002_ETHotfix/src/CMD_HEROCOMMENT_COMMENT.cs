/*
 * Handles a request to post the role's single text comment on a hero. The text goes through the
 * word filter first. The request is refused if the role already has a comment for that unit or the
 * unit's quality is below the threshold. Otherwise the text is stored on the role's hero comment
 * record and sent to the remote comment service, and any reply code other than 200 becomes an
 * error.
 */
using ETModel;

namespace ETHotfix
{
	[Message(9603)]
	public class CMD_HEROCOMMENT_COMMENT : RoleCommand
	{
		public override ushort GetMsgID() => 9603;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int unitId = args.QueryInt("id");
			var content = args.QueryString("p1");
			var target = await WordFilterSystem.VerifyHeroComment(SingleComponent<WordFilterComponent>.Instance, role.Player, content);
			if (target != null)
			{
				return ResponseUtil.CommonError(target);
			}

			// Called with true, and the result is used with no null check, unlike the GET
			// handler's call.
			var comment = role.HeroComments.GetHeroComment(unitId, true);

			if (!string.IsNullOrEmpty(comment.Comment))
			{
				return ResponseUtil.CommonError("Hero_Comment_Only_One");
			}

			var unit = role.UnitContainer.GetUnitByClassId(unitId);
			if (unit.Quality.IsQualitySmaller(41))
			{
				return ResponseUtil.CommonError("Hero_Comment_Quality");
			}
			
			comment.Comment = content;

			// The score argument is 0 here. The SCORE handler makes the same call with the score
			// and no text.
			var result = await DA.SendHeroComment(unitId, role.Guid, role.Name, App.DistId, App.DistIdStr, 0, comment.Comment);
			if (result.QueryInt("code") != 200)
			{
				return ResponseUtil.CommonError(result.QueryString("message"));
			}

			return ResponseUtil.Success;
		}
	}
}
