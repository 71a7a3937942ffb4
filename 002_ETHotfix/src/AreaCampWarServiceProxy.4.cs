/*
 * Handles a player's faction-level camp-war commands: candidate voting, honor income, paid tokens,
 * the faction hall, post changes and impeachment, faction news and orders, announcements and a
 * cached publicity summary. Each handler first checks the war stage (IsVoteState, CheckOpening or
 * CheckBattleStage), resolves the caller with GetMember and mostly requires a faction id of 1 to 4
 * before reading or changing self.Data. Post changes are gathered by ChangeMemberPost into change
 * records that PushData broadcasts to the faction, while news and order ids come from counters on
 * the shared profile. Appearance data is filled from the Figure API, and publicity results are
 * cached on self.PublicityData, keyed by profile version, with an expiry time.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public partial class AreaCampWarServiceProxy : AreaPlayServiceProxy, IAreaThemeController
	{
		/// <summary>
		/// Votes are 1-based candidate numbers, and a VoteNo of 0 or less means the member has not
		/// voted. Changing a vote moves one count from the old candidate to the new one: with an
		/// old vote of 2 and a new vote of 3, votes[1] drops by one (never below 0) and votes[2]
		/// rises by one.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_VOTE)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_VOTE(DData args)
		{
			if (!IsVoteState())
			{
				return ResponseUtil.CommonError("CampWar_NotInElection");
			}

			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}

			AreaCampWarFaction faction = self.Data.Factions.GetFaction(member.FactionId);
			List<string> candidates = faction.Candidates;
			// The range check below rejects 0, negative numbers and anything past the candidate
			// count, so no - 1 is always a valid index into the vote list.
			int no = args.QueryInt(nameof(no));

			if (no <= 0 || no > candidates.Count)
			{
				return ResponseUtil.CommonError("CampWar_CandidateExpired");
			}

			int oldVote = member.VoteNo;
			// Voting again for the same candidate must not add a second count, so it only returns
			// the current list and vote.
			if (oldVote == no)
			{
				CampWarCandidateData[] sameList = await BuildCandidatesAsync(faction);
				return new DData("list", sameList, "vote", member.VoteNo);
			}

			List<int> votes = faction.CandidateVotes;
			// Only a real earlier vote is taken back; Math.Max keeps the stored count from going
			// negative if it was already 0.
			if (oldVote > 0)
			{
				int oldIndex = oldVote - 1;
				votes[oldIndex] = Math.Max(0, votes[oldIndex] - 1);
			}

			votes[no - 1]++;
			faction.CandidateVotes = votes;
			member.VoteNo = no;

			CampWarCandidateData[] candidates_new = await BuildCandidatesAsync(faction);
			return new DData("list", candidates_new, "vote", member.VoteNo);
		}

		/// <summary>
		/// Settles income up to now before the member check, so faction.Honor in the reply includes
		/// everything accrued so far; "claimed" is the member's running total, not a per-call
		/// amount.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_QUERY_INCOME)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_INCOME(DData args)
		{
			DData invalid = CheckOpening();
			if (invalid != null)
			{
				return invalid;
			}

			int now = DateMgr.Game.Now;
			SettleIncome(now, false);
			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}

			AreaCampWarFaction faction = self.Data.Factions.GetFaction(member.FactionId);
			return new DData("claimed", member.ClaimedHonor, "total", faction.Honor);
		}

		/// <summary>
		/// Settles income first so GetClaimableHonor sees up-to-date faction honor. A claim adds to
		/// the member's running ClaimedHonor and never lowers faction.Honor. The reply carries this
		/// claim, the new running total and the faction total.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_CLAIM_INCOME)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_CLAIM_INCOME(DData args)
		{
			DData invalid = CheckOpening();
			if (invalid != null)
			{
				return invalid;
			}

			int now = DateMgr.Game.Now;
			SettleIncome(now, false);
			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}

			int claimable = GetClaimableHonor(member);
			if (claimable <= 0)
			{
				return ResponseUtil.CommonError("CampWar_NoIncome");
			}

			AreaCampWarFaction faction = self.Data.Factions.GetFaction(member.FactionId);
			member.ClaimedHonor += claimable;

			return new DData("claim", claimable, "claimed", member.ClaimedHonor, "total", faction.Honor);
		}

		/// <summary>
		/// Credits a positive amount of paid tokens for the item type in the request. Free tokens
		/// are recovered to the current time before the credit, so the total in the reply and the
		/// pushed self patch match the member's state right now.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_ADD_TOKEN)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_ADD_TOKEN(DData args)
		{
			await ETTask.CompletedTask;
			DData invalid = CheckOpening();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}

			int amount = args.QueryInt("amount");
			if (amount <= 0)
			{
				return ResponseUtil.CommonError(Language.Data.Get(0));
			}

			RecoverTokens(DateMgr.Game.Now);
			int itemType = args.QueryInt("item");
			switch (itemType)
			{
				// Item 7062 credits paid attack tokens and 7063 paid move tokens. The two
				// BuildSelfPatch calls set different flags, one for each token kind. Any other
				// item type is rejected.
				case 7062:
					member.PaidAttackToken += amount;
					PushMemberActionResult(member, BuildSelfPatch(member, false, true, false), 0, 0, 0, 0, 0);
					return new DData("value", member.TotalAttackToken);
				case 7063:
					member.PaidMoveToken += amount;
					PushMemberActionResult(member, BuildSelfPatch(member, false, false, true), 0, 0, 0, 0, 0);
					return new DData("value", member.TotalMoveToken);
				default:
					return ResponseUtil.CommonError(Language.Data.Get(0));
			}
		}
		/// <summary>
		/// A null member has no command permission; otherwise the answer depends only on the
		/// member's post.
		/// </summary>
		private bool HasCommandPermission(AreaCampWarMember member)
		{
			return member != null && CampWarPost.HasCommandPermission(member.Post);
		}

		/// <summary>
		/// Does nothing when the post is unchanged, so the change list holds only real changes.
		/// Each record carries the member's actor id and the new post for the PushData broadcast.
		/// </summary>
		private static void ChangeMemberPost(List<DData> changes, AreaCampWarMember member, int post)
		{
			if (member.Post == post)
			{
				return;
			}

			member.Post = post;
			changes.Add(new DData("actorId", member.Guid.UID(), nameof(post), post));
		}

		/// <summary>
		/// Takes the next id from the profile-wide counter, so ids are unique across all factions.
		/// A null target is stored as an empty string, which BuildFactionNewsData reads as "no
		/// target".
		/// </summary>
		private int AppendFactionNews(int factionId, int type, string actorId, string targetId, long time)
		{
			AreaCampWarProfile profile = self.Data.Profile;
			int id = ++profile.LastFactionNewsId;
			self.Data.FactionNews.NewNews(id, factionId, time, type, actorId, targetId ?? string.Empty);
			return id;
		}

		/// <summary>
		/// Pushes only the latest news id on push type 7. Clients fetch the full list with the
		/// faction news query.
		/// </summary>
		private void PushFactionNewsChanged(int factionId)
		{
			int latestId = self.Data.FactionNews.GetLatestNewsId(factionId);
			PushData(factionId, 7, new DData(nameof(latestId), latestId));
		}

		/// <summary>
		/// The actor is always looked up and read. Target fields fall back to an empty name and
		/// zeros when the news has no target id or the target member is not found.
		/// </summary>
		private CampWarFactionNewsData BuildFactionNewsData(AreaCampWarFactionNews news)
		{
			AreaCampWarMember actor = self.Data.Members.GetMember(news.ActorId);
			AreaCampWarMember target = string.IsNullOrEmpty(news.TargetId) ? null : self.Data.Members.GetMember(news.TargetId);
			return new CampWarFactionNewsData
			{
				Id = news.Id,
				Time = news.Time,
				Type = news.Type,
				ActorName = actor.Name,
				ActorDist = actor.Dist,
				ActorIcon = actor.Icon,
				ActorFrame = actor.Frame,
				TargetName = target?.Name ?? string.Empty,
				TargetDist = target?.Dist ?? 0,
				TargetIcon = target?.Icon ?? 0,
				TargetFrame = target?.Frame ?? 0
			};
		}

		private static CampWarFactionOrderData BuildFactionOrderData(AreaCampWarFactionOrder order)
		{
			return new CampWarFactionOrderData
			{
				Id = order.Id,
				Time = order.Time,
				AuthorName = order.AuthorName,
				AuthorPost = order.AuthorPost,
				Text = order.Text
			};
		}

		/// <summary>
		/// latestId is returned even when there are no orders. With stored orders [A, B, C], the
		/// reply list is [C, B, A].
		/// </summary>
		private DData BuildFactionOrdersResponse(int factionId)
		{
			int latestId = self.Data.FactionOrders.GetLatestOrderId(factionId);
			IReadOnlyList<AreaCampWarFactionOrder> orders = self.Data.FactionOrders.GetFactionOrders(factionId);
			if (orders.Count <= 0)
			{
				return new DData(nameof(latestId), latestId, "list", Array.Empty<CampWarFactionOrderData>());
			}

			CampWarFactionOrderData[] data = new CampWarFactionOrderData[orders.Count];
			for (int i = 0; i < orders.Count; i++)
			{
				// 服务端反序保持最新指令在前。
				data[i] = BuildFactionOrderData(orders[orders.Count - 1 - i]);
			}

			return new DData(nameof(latestId), latestId, "list", data);
		}

		/// <summary>
		/// Like news changes, an order change pushes only the latest order id, here on push type 8.
		/// </summary>
		private void PushFactionOrderChanged(int factionId)
		{
			int latestId = self.Data.FactionOrders.GetLatestOrderId(factionId);
			PushData(factionId, 8, new DData(nameof(latestId), latestId));
		}

		private bool CanEditAnnouncement(AreaCampWarMember member)
		{
			return member != null && CampWarPost.CanEditAnnouncement(member.Post);
		}

		private bool CanPublishFactionOrder(AreaCampWarMember member)
		{
			return member != null && CampWarPost.CanPublishFactionOrder(member.Post);
		}

		/// <summary>
		/// Only faction ids 1 to 4 count as assigned; 0 and any other value are treated as
		/// unassigned.
		/// </summary>
		private bool IsAssigned(AreaCampWarMember member)
		{
			return member != null && member.FactionId > 0 && member.FactionId <= 4;
		}

		/// <summary>
		/// An empty guid or an unknown member gives a default RoleModelInfo. Otherwise the model
		/// carries the member's guid, actor id and name for later resolution.
		/// </summary>
		private RoleModelInfo BuildPublicityRoleModel(string guid)
		{
			if (string.IsNullOrEmpty(guid))
			{
				return new RoleModelInfo();
			}

			AreaCampWarMember member = self.Data.Members.GetMember(guid);
			if (member == null)
			{
				return new RoleModelInfo();
			}

			return new RoleModelInfo
			{
				Guid = member.Guid,
				ActorId = member.Guid.UID(),
				Name = member.Name
			};
		}

		/// <summary>
		/// Collects only leaders with a positive ActorId, so factions with no leader add nothing to
		/// the list passed to ResolvePublicityRoleModelsAsync.
		/// </summary>
		private static void AddPublicityRoleModels(List<RoleModelInfo> models, CampWarPublicityFactionData faction)
		{
			if (faction.Leader.ActorId > 0)
			{
				models.Add(faction.Leader);
			}
		}

		/// <summary>
		/// An empty list counts as success. A Figure failure is logged and returned as false, and
		/// the caller then uses the shorter cache lifetime.
		/// </summary>
		private async ETTask<bool> ResolvePublicityRoleModelsAsync(List<RoleModelInfo> models)
		{
			if (models.Count <= 0)
			{
				return true;
			}

			try
			{
				await Api.Figure.ResolveLatestAsync(models);
				return true;
			}
			catch (Exception e)
			{
				Log.Error($"余烬纷争公示角色模型补齐失败，service:{Id}，version:{self.Data.Profile.Version}\n{e}");
				return false;
			}
		}

		/// <summary>
		/// Counts the non-base cities owned by each faction in a span indexed by faction id, with
		/// slot 0 unused and ids 1 to 4 in range. If faction 2 owns one base city and one other
		/// city, cityCounts[2] ends at 1. One entry is built for each faction rank record, in rank
		/// order.
		/// </summary>
		private CampWarPublicityFactionData[] BuildPublicityFactions(List<RoleModelInfo> models)
		{
			Span<int> cityCounts = stackalloc int[5];
			// Clear makes the counts start at zero even if the runtime skips zeroing locals.
			cityCounts.Clear();
			foreach (AreaCampWarCity city in self.Data.Cities.Values)
			{
				if (city.FactionId > 0 && city.FactionId < cityCounts.Length && !CampWarCityConfig.IsBaseCity(city.Id))
				{
					cityCounts[city.FactionId]++;
				}
			}
			RankRecord[] ranks = QueryFactionRankRecords();
			CampWarPublicityFactionData[] values = new CampWarPublicityFactionData[ranks.Length];

			for (int i = 0; i < ranks.Length; i++)
			{
				RankRecord rank = ranks[i];
				// The rank record's payload holds the faction id, which is used to index
				// cityCounts.
				int factionId = (int)rank.Payload;
				AreaCampWarFaction faction = self.Data.Factions.GetFaction(factionId);
				RoleModelInfo leader = BuildPublicityRoleModel(faction.Leader);
				// TryGetValue leaves members null for a faction with no member list, so
				// MemberCount becomes 0.
				self.Data.Members.FactionMembers.TryGetValue(factionId, out List<AreaCampWarMember> members);
				CampWarPublicityFactionData data = new()
				{
					Rank = rank.Rank,
					FactionId = factionId,
					Leader = leader,
					MemberCount = members?.Count ?? 0,
					CityCount = cityCounts[factionId]
				};
				values[i] = data;
				AddPublicityRoleModels(models, data);
			}

			return values;
		}

		/// <summary>
		/// A cached result is reused while the profile version matches. Once it expires, only the
		/// leader models are resolved again and the expiry is extended; the faction data is kept.
		/// On a cache miss the data is rebuilt, resolved and returned, but stored only when
		/// resolution succeeded and the version is still the same. A failed build is never cached,
		/// so the next request builds it again.
		/// </summary>
		private async ETTask<CampWarPublicityData> BuildPublicityDataAsync()
		{
			long version = self.Data.Profile.Version;
			int now = DateMgr.Game.Now;
			CampWarPublicityData cached = self.PublicityData;
			if (cached != null && cached.Version == version)
			{
				// 公示成功解析后执行 5 分钟 TTL；失败仅有效 1 分钟，避免 Figure 异常造成高频重试。
				if (cached.ExpireTime <= now)
				{
					List<RoleModelInfo> models = new(cached.Factions.Length * 3);
					foreach (CampWarPublicityFactionData faction in cached.Factions)
					{
						AddPublicityRoleModels(models, faction);
					}
					bool refreshed = await ResolvePublicityRoleModelsAsync(models);
					// The await lets other requests run, so the expiry is extended only if the
					// version is unchanged and the cache was not replaced in the meantime.
					if (self.Data.Profile.Version == version && self.PublicityData == cached)
					{
						// A successful resolve extends the entry by 300 seconds; a failed one uses
						// the shorter BattleReservationTimeoutSeconds.
						cached.ExpireTime = DateMgr.Game.Now + (refreshed ? 300 : BattleReservationTimeoutSeconds);
					}
				}

				return cached;
			}

			int memberCapacity = self.Data.Factions.Count * 3;
			List<RoleModelInfo> roleModels = new(memberCapacity);
			CampWarPublicityFactionData[] factions = BuildPublicityFactions(roleModels);
			bool resolved = await ResolvePublicityRoleModelsAsync(roleModels);
			CampWarPublicityData data = new()
			{
				Version = version,
				ExpireTime = DateMgr.Game.Now + (resolved ? 300 : BattleReservationTimeoutSeconds),
				Factions = factions
			};
			// The version is checked again after the await so a result built for an older version
			// is not cached.
			if (resolved && self.Data.Profile.Version == version)
			{
				self.PublicityData = data;
			}
			return data;
		}

		/// <summary>
		/// Builds the caller's faction hall: a summary of each member, with appearance filled from
		/// Figure, plus the leader, deputies, announcement and the caller's own dispatch flags. If
		/// the figure lookup fails, members keep their stored values because
		/// ResolveHallMemberFiguresAsync logs the error and does not rethrow.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_QUERY_FACTION_HALL)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_FACTION_HALL(DData args)
		{
			DData invalid = CheckOpening();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}

			AreaCampWarFaction faction = self.Data.Factions.GetFaction(member.FactionId);
			// Passed to BuildHallMember so attack counts from an earlier day show as 0.
			int today = DateMgr.Game.GetLocalDay();
			List<AreaCampWarMember> factionMembers = self.Data.Members.GetFactionMembers(member.FactionId);
			CampWarHallMemberData[] members = new CampWarHallMemberData[factionMembers.Count];
			for (int i = 0; i < factionMembers.Count; i++)
			{
				members[i] = BuildHallMember(factionMembers[i], today);
			}

			await ResolveHallMemberFiguresAsync(members);
			CampWarHallData data = new()
			{
				Members = members,
				LeaderGuid = faction.Leader,
				DeputyGuids = faction.Deputies,
				Announcement = faction.Announcement,
				AnnouncementTime = faction.AnnouncementUpdateTime,
				AllowDispatch = member.AllowDispatch,
				AllowOnlineDispatch = member.AllowOnlineDispatch
			};
			return new DData("hall", data);
		}

		/// <summary>
		/// Only the leader (post 50) may change the post of another member of the same faction. op
		/// 1 hands over leadership, op 2 appoints a deputy (post 40, at most 3) and op 3 dismisses
		/// a deputy. Each op writes one news entry. The PushData result for push type 5 is the
		/// reply, and a news push follows it.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_SET_MEMBER_POST)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_SET_MEMBER_POST(DData args)
		{
			await ETTask.CompletedTask;
			DData invalid = CheckBattleStage();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember operatorMember = GetMember(args);
			if (operatorMember == null || operatorMember.Post != 50)
			{
				return ResponseUtil.CommonError("CampWar_NoPermission");
			}

			AreaCampWarMember target = self.Data.Members.GetMember(args.QueryLong("target").UID());
			if (target == null || target.FactionId != operatorMember.FactionId || target.Guid == operatorMember.Guid)
			{
				return ResponseUtil.CommonError("CampWar_TargetInvalid");
			}

			AreaCampWarFaction faction = self.Data.Factions.GetFaction(operatorMember.FactionId);
			int op = args.QueryInt(nameof(op));
			List<DData> changes = new(2);
			bool hasNews = false;
			int now = DateMgr.Game.Now;
			switch (op)
			{
				// The operator is demoted and the target removed from the deputy list before the
				// promotion, so a deputy who becomes leader is not also left as a deputy.
				case 1:
					ChangeMemberPost(changes, operatorMember, 0);
					RemoveDeputy(faction, target.Guid);
					ChangeMemberPost(changes, target, 50);
					faction.Leader = target.Guid;
					AppendFactionNews(faction.Id, 2, operatorMember.Guid, target.Guid, now);
					hasNews = true;
					break;
				case 2:
					if (target.Post == 50)
					{
						return ResponseUtil.CommonError("CampWar_TargetInvalid");
					}
					// A member who is already a deputy with post 40 cannot be appointed again.
					if (faction.Deputies.Contains(target.Guid) && target.Post == 40)
					{
						return ResponseUtil.CommonError(Language.Data.Get(0));
					}
					if (faction.Deputies.Length >= 3)
					{
						return ResponseUtil.CommonError("CampWar_DeputyLimitReached");
					}
					ChangeMemberPost(changes, target, 40);
					string[] deputies = faction.Deputies;
					// Array.Resize allocates a new array, so it must be assigned back to
					// faction.Deputies for the change to take effect.
					Array.Resize(ref deputies, deputies.Length + 1);
					deputies[deputies.Length - 1] = target.Guid;
					faction.Deputies = deputies;
					AppendFactionNews(faction.Id, 3, operatorMember.Guid, target.Guid, now);
					hasNews = true;
					break;
				case 3:
					if (target.Post != 40 || !faction.Deputies.Contains(target.Guid))
					{
						return ResponseUtil.CommonError("CampWar_TargetInvalid");
					}
					ChangeMemberPost(changes, target, 0);
					RemoveDeputy(faction, target.Guid);
					AppendFactionNews(faction.Id, 4, operatorMember.Guid, target.Guid, now);
					hasNews = true;
					break;
				default:
					return ResponseUtil.CommonError("CampWar_TargetInvalid");
			}
			DData response = PushData(faction.Id, 5, changes);
			if (hasNews)
			{
				PushFactionNewsChanged(faction.Id);
			}
			return response;
		}

		/// <summary>
		/// Builds a new array without the first match of guid and assigns it back; a guid that is
		/// not present changes nothing. Removing "b" from [a, b, c] finds index 1, copies "a", then
		/// copies "c" into slot 1, giving [a, c]. Removing the only deputy gives an empty array.
		/// </summary>
		private static void RemoveDeputy(AreaCampWarFaction faction, string guid)
		{
			string[] current = faction.Deputies;
			int index = Array.IndexOf(current, guid);
			if (index < 0)
			{
				return;
			}

			string[] updated = current.Length == 1 ? Array.Empty<string>() : new string[current.Length - 1];
			Array.Copy(current, 0, updated, 0, index);
			Array.Copy(current, index + 1, updated, index, updated.Length - index);
			faction.Deputies = updated;
		}

		/// <summary>
		/// Lets an assigned non-leader take over leadership once the leader has been offline long
		/// enough. The leader's latest online and offline times come from the Figure API. After
		/// that await the stage and the leader are checked again, because either may have changed
		/// while waiting.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_IMPEACH)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_IMPEACH(DData args)
		{
			DData invalid = CheckBattleStage();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember initiator = GetMember(args);
			if (!IsAssigned(initiator))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}
			if (initiator.Post == 50)
			{
				return ResponseUtil.CommonError("CampWar_NoPermission");
			}

			AreaCampWarFaction faction = self.Data.Factions.GetFaction(initiator.FactionId);
			string expectedLeaderGuid = faction.Leader;
			DData currentLeader;
			try
			{
				currentLeader = await Api.Figure.GetLatestAsync(expectedLeaderGuid);
			}
			catch (Exception e)
			{
				Log.Error($"余烬纷争弹劾刷新盟主在线状态失败，service:{Id}，leader:{expectedLeaderGuid}\n{e}");
				return ResponseUtil.CommonError("CampWar_ConfigError");
			}
			if (currentLeader == null)
			{
				return ResponseUtil.CommonError("CampWar_ConfigError");
			}

			invalid = CheckBattleStage();
			if (invalid != null)
			{
				return invalid;
			}
			if (faction.Leader != expectedLeaderGuid)
			{
				return ResponseUtil.CommonError("CampWar_LeaderChanged");
			}

			// 只用外服视角统一在线状态和登出时间，不依赖本战争服各玩家进程上报的连接状态。
			long lastOnlineTime = currentLeader.QueryLong("lont");
			long lastOfflineTime = currentLeader.QueryLong("loft");
			// The leader counts as offline only when an offline time exists and is later than the
			// last online time.
			if (lastOfflineTime <= 0 || lastOnlineTime >= lastOfflineTime)
			{
				return ResponseUtil.CommonError("CampWar_ImpeachLeaderOnline");
			}

			// Deputies and ordinary members have separate offline thresholds. With a threshold of
			// 3600 and loft 10000, impeachment is allowed from now = 13600 onward.
			int requiredOfflineSeconds = initiator.Post == 40
				? AreaCampWarConfig.DeputyImpeachOfflineTime
				: AreaCampWarConfig.MemberImpeachOfflineTime;
			int now = DateMgr.Game.Now;
			if (now - lastOfflineTime < requiredOfflineSeconds)
			{
				return ResponseUtil.CommonError("CampWar_ImpeachNotReady");
			}

			AreaCampWarMember oldLeader = self.Data.Members.GetMember(expectedLeaderGuid);
			List<DData> changes = new(2);
			// The old leader is demoted, the initiator is removed from the deputy list if present
			// and then promoted, and the news records the initiator as actor and the old leader as
			// target.
			ChangeMemberPost(changes, oldLeader, 0);
			RemoveDeputy(faction, initiator.Guid);
			ChangeMemberPost(changes, initiator, 50);
			faction.Leader = initiator.Guid;
			AppendFactionNews(faction.Id, 5, initiator.Guid, oldLeader.Guid, now);
			DData response = PushData(faction.Id, 5, changes);
			PushFactionNewsChanged(faction.Id);
			return response;
		}

		/// <summary>
		/// Returns the faction's news in stored order, unlike orders, which are reversed. latestId
		/// is included even when the list is empty.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_QUERY_FACTION_NEWS)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_FACTION_NEWS(DData args)
		{
			await ETTask.CompletedTask;
			DData invalid = CheckOpening();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}

			int latestId = self.Data.FactionNews.GetLatestNewsId(member.FactionId);
			IReadOnlyList<AreaCampWarFactionNews> news = self.Data.FactionNews.GetFactionNews(member.FactionId);
			if (news.Count <= 0)
			{
				return new DData(nameof(latestId), latestId, "list", Array.Empty<CampWarFactionNewsData>());
			}

			CampWarFactionNewsData[] data = new CampWarFactionNewsData[news.Count];
			for (int i = 0; i < news.Count; i++)
			{
				data[i] = BuildFactionNewsData(news[i]);
			}

			return new DData(nameof(latestId), latestId, "list", data);
		}

		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_QUERY_FACTION_ORDERS)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_FACTION_ORDERS(DData args)
		{
			await ETTask.CompletedTask;
			DData invalid = CheckOpening();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}

			return BuildFactionOrdersResponse(member.FactionId);
		}

		/// <summary>
		/// Needs the battle stage, an assigned member and order-publishing rights. The new order's
		/// id comes from the profile-wide counter, and the order stores the author's name and
		/// current post. The text is stored as given. The faction is notified before the caller
		/// receives the rebuilt list.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_PUBLISH_FACTION_ORDER)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_PUBLISH_FACTION_ORDER(DData args)
		{
			await ETTask.CompletedTask;
			DData invalid = CheckBattleStage();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember member = GetMember(args);
			if (!IsAssigned(member))
			{
				return ResponseUtil.CommonError("CampWar_NotAssigned");
			}
			if (!CanPublishFactionOrder(member))
			{
				return ResponseUtil.CommonError("CampWar_NoPermission");
			}

			AreaCampWarProfile profile = self.Data.Profile;
			int id = ++profile.LastFactionOrderId;
			self.Data.FactionOrders.NewOrder(
				id,
				member.FactionId,
				DateMgr.Game.Now,
				member.Guid,
				member.Name,
				member.Post,
				args.QueryString("text"));
			PushFactionOrderChanged(member.FactionId);
			return BuildFactionOrdersResponse(member.FactionId);
		}

		/// <summary>
		/// Needs only the opening check and announcement rights. The update time is set to now, and
		/// the PushData result for push type 4 is returned as the reply.
		/// </summary>
		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_SET_FACTION_ANNOUNCEMENT)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_SET_FACTION_ANNOUNCEMENT(DData args)
		{
			await ETTask.CompletedTask;
			DData invalid = CheckOpening();
			if (invalid != null)
			{
				return invalid;
			}

			AreaCampWarMember operatorMember = GetMember(args);
			if (!CanEditAnnouncement(operatorMember))
			{
				return ResponseUtil.CommonError("CampWar_NoPermission");
			}

			string text = args.QueryString(nameof(text));
			AreaCampWarFaction faction = self.Data.Factions.GetFaction(operatorMember.FactionId);
			faction.Announcement = text;
			faction.AnnouncementUpdateTime = DateMgr.Game.Now;
			return PushData(faction.Id, 4, new DData(nameof(text), text, "time", faction.AnnouncementUpdateTime));
		}

		[ServerCommand(IMSGID.G2AS_AREA_CAMPWAR_QUERY_PUBLICITY)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_PUBLICITY(DData args)
		{
			// Publicity can be queried only when a timer exists and its current state allows it.
			if (self.Timer == null || !self.Timer.State.CanRequestPublicity())
			{
				return ResponseUtil.CommonError(Language.Data.Get(0));
			}

			CampWarPublicityData data = await BuildPublicityDataAsync();
			return new DData(nameof(data), data);
		}

		/// <summary>
		/// Token recovery times come from the shared profile, so they are the same for every
		/// member.
		/// </summary>
		private CampWarMemberSelfData BuildMemberSelfData(AreaCampWarMember member)
		{
			return new CampWarMemberSelfData
			{
				Post = member.Post,
				CityId = member.CityId,
				LocationType = member.LocationType,
				DefenseLayer = member.DefenseLayer,
				AttackToken = member.AttackToken,
				PaidAttackToken = member.PaidAttackToken,
				MoveToken = member.MoveToken,
				PaidMoveToken = member.PaidMoveToken,
				LastAttackTokenRecoverTime = self.Data.Profile.LastAttackTokenRecoverTime,
				LastMoveTokenRecoverTime = self.Data.Profile.LastMoveTokenRecoverTime
			};
		}

		/// <summary>
		/// A stored TodayAttackCount is shown only if AttackCountDay is today. With AttackCountDay
		/// 3 and today 4, it shows 0.
		/// </summary>
		private CampWarHallMemberData BuildHallMember(AreaCampWarMember member, int today)
		{
			return new CampWarHallMemberData
			{
				ActorId = member.Guid.UID(),
				Dist = member.Dist,
				Name = member.Name,
				Level = member.Level,
				Icon = member.Icon,
				Frame = member.Frame,
				Power = member.Power,
				No = member.No,
				Post = member.Post,
				TodayAttackCount = member.AttackCountDay == today ? member.TodayAttackCount : 0,
				AttackCount = member.AttackCount,
				CityId = member.CityId,
				AllowDispatch = member.AllowDispatch
			};
		}

		private static CampWarCityMemberData BuildCityMember(AreaCampWarMember member)
		{
			return new CampWarCityMemberData
			{
				ActorId = member.Guid.UID(),
				Dist = member.Dist,
				Name = member.Name,
				Level = member.Level,
				Icon = member.Icon,
				Frame = member.Frame,
				Power = member.Power,
				No = member.No,
				Post = member.Post,
				DefenseLayer = member.DefenseLayer
			};
		}

		/// <summary>
		/// Dispatch data shows the member's total token values rather than the separate free and
		/// paid counts.
		/// </summary>
		private static CampWarDispatchMemberData BuildDispatchMember(AreaCampWarMember member)
		{
			return new CampWarDispatchMemberData
			{
				ActorId = member.Guid.UID(),
				Dist = member.Dist,
				Name = member.Name,
				Icon = member.Icon,
				Frame = member.Frame,
				Level = member.Level,
				Power = member.Power,
				DefenseLayer = member.DefenseLayer,
				AttackToken = member.TotalAttackToken,
				MoveToken = member.TotalMoveToken
			};
		}

		// 先消耗免费令牌，再消耗付费令牌。
		private static void ConsumeAttackToken(AreaCampWarMember member, int cost)
		{
			if (cost == 0)
			{
				return;
			}
			// With 2 free tokens and a cost of 5, AttackToken becomes 0 and PaidAttackToken drops
			// by 3. There is no balance check here; the paid count is reduced by the full
			// remainder.
			int free = member.AttackToken;
			if (free >= cost)
			{
				member.AttackToken = free - cost;
				return;
			}
			int paidCost = cost - free;
			if (free > 0)
			{
				member.AttackToken = 0;
			}
			member.PaidAttackToken -= paidCost;
		}

		/// <summary>
		/// Spends move tokens the same way: free tokens first, with any remainder taken from paid
		/// tokens.
		/// </summary>
		private static void ConsumeMoveToken(AreaCampWarMember member, int cost)
		{
			if (cost == 0)
			{
				return;
			}
			int free = member.MoveToken;
			if (free >= cost)
			{
				member.MoveToken = free - cost;
				return;
			}
			int paidCost = cost - free;
			if (free > 0)
			{
				member.MoveToken = 0;
			}
			member.PaidMoveToken -= paidCost;
		}
		/// <summary>
		/// Matches figures to members by actor id. Any failure is logged and not rethrown, so the
		/// hall still returns with the stored member fields.
		/// </summary>
		private async ETTask ResolveHallMemberFiguresAsync(ICollection<CampWarHallMemberData> members)
		{
			if (members.Count <= 0)
			{
				return;
			}

			try
			{
				await Api.Figure.ResolveAsync(members, data => data.ActorId.UID(), ApplyHallMemberFigure);
			}
			catch (Exception e)
			{
				Log.Error($"余烬纷争成员摘要补齐外观失败，service:{Id}，version:{self.Data.Profile.Version}\n{e}");
			}
		}

		/// <summary>
		/// Each appearance field falls back to its current value when the figure lacks it. The
		/// online and offline times are taken from the figure without a fallback.
		/// </summary>
		private static void ApplyHallMemberFigure(CampWarHallMemberData data, DData figure)
		{
			data.Dist = figure.QueryInt("dist", data.Dist);
			data.Name = figure.QueryString("n", data.Name);
			data.Level = figure.QueryInt("lv", data.Level);
			data.Icon = figure.QueryInt("ic", data.Icon);
			data.Frame = figure.QueryInt("hf", data.Frame);
			data.Power = figure.QueryLong("mpw", data.Power);
			data.LastOnlineTime = figure.QueryLong("lont");
			data.LastOfflineTime = figure.QueryLong("loft");
		}

		/// <summary>
		/// Unlike the hall version, this does not catch errors, so a Figure failure reaches the
		/// caller.
		/// </summary>
		private async ETTask ResolveCityMemberFiguresAsync(ICollection<CampWarCityMemberData> members)
		{
			if (members.Count <= 0)
			{
				return;
			}

			await Api.Figure.ResolveAsync(members, data => data.ActorId.UID(), ApplyCityMemberFigure);
		}

		/// <summary>
		/// Uses the same field mapping as the hall version but leaves out online and offline times,
		/// which city member data does not carry.
		/// </summary>
		private static void ApplyCityMemberFigure(CampWarCityMemberData data, DData figure)
		{
			data.Dist = figure.QueryInt("dist", data.Dist);
			data.Name = figure.QueryString("n", data.Name);
			data.Level = figure.QueryInt("lv", data.Level);
			data.Icon = figure.QueryInt("ic", data.Icon);
			data.Frame = figure.QueryInt("hf", data.Frame);
			data.Power = figure.QueryLong("mpw", data.Power);
		}
	}
}
