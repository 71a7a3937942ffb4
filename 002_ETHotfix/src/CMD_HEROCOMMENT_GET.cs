/*
 * Builds one page of hero comments for a unit. When p1 asks to skip the cache and the role has its
 * own comment, that comment goes into p1 first. Its p3 is either the like count from the remote
 * service or, if that lookup yields nothing, a 0/1 flag. Page 1 also fetches the average score and
 * event count, plus the top three comments into p2. The page of ten regular comments is then
 * merged into p1, keyed by role guid.
 */
using ETModel;

namespace ETHotfix
{
	[Message(9601)]
	public class CMD_HEROCOMMENT_GET : RoleCommand
	{
		public override ushort GetMsgID() => 9601;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int unitId = args.QueryInt("id");
			int page = args.QueryInt("page");
			bool noCache = args.QueryBoolean("p1");
			DData result = new DData();
			DData comments = new DData();
			DData firstComments = new DData();

			// Called without the create flag, so comment may be null, and every later use checks
			// it.
			var comment = role.HeroComments.GetHeroComment(unitId);

			if (noCache && comment != null && !string.IsNullOrEmpty(comment.Comment))
			{
				var first = await DA.GetHeroComment(unitId, false, 1, 1, role.Guid);
				var items = first?.QueryData("data")?.QueryDataList("items");
				// Fallback when the remote lookup fails or returns no items: p3 is 1 only if the
				// role's own guid is in its liked list, and p3 is left unset when that list is
				// null.
				if (first.QueryInt("code") != 200 || items == null || items.Count == 0)
				{
					DData son = new DData();
					son.Set("guid", role.Guid);
					son.Set("p1", role.Name);
					son.Set("p2", comment.Comment);
					if (comment.GoodGuids != null)
					{
						son.Set("p3", comment.GoodGuids.Contains(role.Guid) ? 1 : 0);
					}

					comments.Add(role.Guid, son);
				}
				else
				{
					var item = items[0];
					DData son = new DData();
					son.Set("guid", role.Guid);
					son.Set("p1", role.Name);
					son.Set("p2", comment.Comment);
					// The remote relatedCount becomes p3, the same field the top and regular lists
					// fill below.
					son.Set("p3", item.QueryInt("relatedCount"));
					comments.Add(role.Guid, son);
				}
			}
			
			if (page == 1)
			{
				var score = await DA.GetHeroScore(unitId);
				// A failed score query returns at once with a default score of 100 and only the
				// role's own comment, so the top and regular lists are never fetched.
				if (score.QueryInt("code") != 200)
				{
					result.Set("score", 100);
					if (comments.Count > 0)
					{
						result.Set("p1", comments);
					}

					return result;
				}

				// The double average is truncated toward zero, so 87.9 becomes 87. Missing fields
				// give 0.
				int avg = (int)(score?.QueryData("data")?.QueryData("aggregation")?.QueryDouble("avg") ?? 0);
				int count = score?.QueryData("data")?.QueryInt("eventCount") ?? 0;
				
				result.Set("score", avg);
				result.Set("count", count);
			}

			if (page == 1)
			{
				var first = await DA.GetHeroComment(unitId, true, 1, 3);
				var items = first?.QueryData("data")?.QueryDataList("items");
				if (first.QueryInt("code") == 200 && items != null && items.Count > 0)
				{
					for (int i = 0; i < items.Count; i++)
					{
						var item = items[i];
						DData son = new DData();
						string guid = item.QueryData("eventData").QueryString("roleId");
						son.Set("guid", guid);
						// The role's own entries show its local name and comment rather than the
						// remote copy.
						if (guid == role.Guid && comment != null)
						{
							son.Set("p1", role.Name);
							son.Set("p2", comment.Comment);
						}
						else
						{
							son.Set("p1", item.QueryData("eventData").QueryString("roleName"));
							son.Set("p2", item.QueryData("eventData").QueryString("comment"));
						}

						son.Set("p3", item.QueryInt("relatedCount"));
						firstComments.Add(guid, son);
					}
				}
			}

			// Regular comments, ten per page, are requested with false where the top list used
			// true.
			var norm = await DA.GetHeroComment(unitId, false, page, 10);
			var normal = norm?.QueryData("data")?.QueryDataList("items");
			if (norm.QueryInt("code") == 200 && normal != null && normal.Count > 0)
			{
				for (int i = 0; i < normal.Count; i++)
				{
					var item = normal[i];
					DData son = new DData();
					string guid = item.QueryData("eventData").QueryString("roleId");
					son.Set("guid", guid);
					if (guid == role.Guid && comment != null)
					{
						son.Set("p1", role.Name);
						son.Set("p2", comment.Comment);
					}
					else
					{
						son.Set("p1", item.QueryData("eventData").QueryString("roleName"));
						son.Set("p2", item.QueryData("eventData").QueryString("comment"));
					}

					son.Set("p3", item.QueryInt("relatedCount"));
					// Keys are guids; the page also holds the role's own comment, put first above, which is set again.
					comments.Set(guid, son);
				}
			}

			// On this path p1 is always set, even when empty, unlike the early return, which omits
			// it when empty.
			result.Set("p1", comments);
			result.Set("p2", firstComments);
			return result;
		}
	}
}
