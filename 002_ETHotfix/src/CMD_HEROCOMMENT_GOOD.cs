/*
 * Toggles the role's like on another role's comment for a unit. If the target guid is already in
 * the role's liked list, it is removed and a cancel is sent with a reply of -1. Otherwise it is
 * added and a like is sent with a reply of 1. A non-200 remote code returns the service's message
 * as an error.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Message(9604)]
	public class CMD_HEROCOMMENT_GOOD : RoleCommand
	{
		public override ushort GetMsgID() => 9604;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int unitId = args.QueryInt("id");
			var guid = args.QueryString("guid");
			var comment = role.HeroComments.GetHeroComment(unitId, true);
			int add = 0;

			// A record with no list gets an empty one, so the Contains check below never sees
			// null.
			if (comment.GoodGuids == null)
			{
				comment.GoodGuids = new List<string>();
			}

			if (comment.GoodGuids.Contains(guid))
			{
				comment.GoodGuids.Remove(guid);
				comment.GoodGuids = comment.GoodGuids;
				add = -1;
				var result = await DA.SendHeroCommentCancelGood(unitId, role.Guid, guid);
				if (result.QueryInt("code") != 200)
				{
					return ResponseUtil.CommonError(result.QueryString("message"));
				}
			}
			else
			{
				comment.GoodGuids.Add(guid);
				comment.GoodGuids = comment.GoodGuids;
				add = 1;
				var result = await DA.SendHeroCommentGood(unitId, role.Guid, role.Name, App.DistId, App.DistIdStr, guid);
				if (result.QueryInt("code") != 200)
				{
					return ResponseUtil.CommonError(result.QueryString("message"));
				}
			}

			return new DData("p1", (object)add);
		}
	}
}
