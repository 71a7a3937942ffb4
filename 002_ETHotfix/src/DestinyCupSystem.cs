/*
 * Game-server side of a cross-server cup. DestinyArenaCupMatchComponent holds a ChainTimer, a
 * Version and entry Number pushed by the zone server, and a cached vote list.
 * MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE stores the pushed values, rebuilds the timer when its
 * StartTime differs, then resyncs every role. Client CMD handlers check unlock 165 and IsValid,
 * then forward to the zone through SendZone, keyed by DestinyArenaComponent.GetVersion. OnTimer
 * reacts only to timer states 1 and 15.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class DestinyArenaCupMatchAwakeSystem : AwakeSystem<DestinyArenaCupMatchComponent>
	{
		public override void Awake(DestinyArenaCupMatchComponent self)
		{
			DestinyArenaCupMatchSystem.Awake(self);
		}
	}

	[ObjectSystem]
	public class DestinyArenaCupMatchLoadSystem : LoadSystem<DestinyArenaCupMatchComponent>
	{
		public override void Load(DestinyArenaCupMatchComponent self)
		{
			DestinyArenaCupMatchSystem.Load(self);
		}
	}

	public static partial class DestinyArenaCupMatchSystem
	{
		public static void Awake(this DestinyArenaCupMatchComponent self)
		{
			CreateTimer(self);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsValid(this DestinyArenaCupMatchComponent self)
		{
			// Valid means this server has entries (Number above 0) and the pushed Version equals
			// the timer's StartTime. IsVersionValid drops the Number check, so roles on servers
			// without entries still get synced.
			return self.Number > 0 && self.Version == self.Timer.StartTime;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsVersionValid(this DestinyArenaCupMatchComponent self)
		{
			return self.Version == self.Timer.StartTime;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void Trace(this DestinyArenaCupMatchComponent self, string message)
		{
			// Each log line is prefixed with the timer's StartTimeDesc, so lines from different
			// cups can be told apart.
			Log.Info($"[ZoneDestinyArenaCupG({self.Timer.StartTimeDesc})] {message}");
		}

		private static void OnTimer(this DestinyArenaCupMatchComponent self, ChainTimer timer)
		{
			// Ticks are ignored while the component is invalid.
			if (!IsValid(self))
			{
				return;
			}

			var handler = timer.State;

			if (1 == handler)
			{
				OnStart(self);
				return;
			}

			if (15 == handler)
			{
				OnFinish(self);
			}
		}

		private static void OnStart(this DestinyArenaCupMatchComponent self)
		{
			// A null VoteList forces the next UpdateVoteList call to fetch again, whatever the
			// cookie holds.
			self.VoteList = null;
			self.VoteCookie = 0;
			BulletChatComponentSystem.Cleanup(
				SingleComponent<BulletChatComponent>.Instance,
				3);
		}

		private static void OnFinish(this DestinyArenaCupMatchComponent self)
		{
			self.Trace("赛季结束");
			BulletChatComponentSystem.Cleanup(
				SingleComponent<BulletChatComponent>.Instance,
				3);
		}

		/// <summary>
		/// Clears all cached cup state, announces this server to the zone, and builds a fresh
		/// timer.
		/// </summary>
		public static void Reset(this DestinyArenaCupMatchComponent self)
		{
			self.VoteList = null;
			self.VoteCookie = 0;
			self.Number = 0;
			self.Version = 0;
			self.LastNumber = 0;
			self.SyncRemote();
			CreateTimer(self);
		}

		public static int GetRound(this DestinyArenaCupMatchComponent self)
		{
			return ZoneDestinyArenaCupState.GetRound(self.Timer.State);
		}

		/// <summary>
		/// 更新战队
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		/// <returns></returns>
		public static async ETTask UpdateTeam(this DestinyArenaCupMatchComponent self, Role role)
		{
			if (!self.IsValid())
			{
				return;
			}

			// This silently skips the push outside the timer window, whereas
			// CMD_ZONE_DESTINYARENA_CUP_UPDATE_TEAM answers Data_Expired in the same case.
			if (!self.Timer.IsInRangeNoEnd(1, 11))
			{
				return;
			}

			var inner = new DData("guid", role.Guid, "team", role.Player.GetDestinyArenaCupTeamSnapshot());

			await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17214,
				inner);
		}

		/// <summary>
		/// 同步
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		public static void Sync(this DestinyArenaCupMatchComponent self, Role role, bool updated = false)
		{
			if (!self.IsVersionValid())
			{
				return;
			}

			var info = role.DestinyArenaCupInfo;
			var version = self.Version;

			// Rebuilds the role's info when the version changed, when the caller forces it, or
			// when eligibility flipped. Clear wipes the info, but VoteData is saved and restored
			// so votes survive. For example, a role on version 5 receiving version 6 is cleared,
			// then set to version 6 with CanJoin equal to Number > 0.
			if (version != info.Version || updated ||
				info.CanJoin != (self.Number > 0))
			{
				var voteData = info.VoteData;
				info.Clear();
				info.Version = version;
				info.CanJoin = self.Number > 0;
				info.VoteData = voteData;
			}
		}

		/// <summary>
		/// 同步远程
		/// </summary>
		/// <param name="self"></param>
		public static void SyncRemote(this DestinyArenaCupMatchComponent self)
		{
			// Posts this server's DistId to the zone without awaiting a reply.
			Api.Zone.PostZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17205,
				new DData("dist", App.DistId));
		}

		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_VOTE(
			this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			// 检测参数合法性
			int round = args.QueryInt("round", 0);
			// The "targets" array wins. A single "target" is used only when the array is missing
			// or empty, and only if it is positive; for example, target 7 gives [7].
			int[] targets = args.QueryIntArray("targets", false);
			if (targets == null || targets.Length == 0)
			{
				int target = args.QueryInt("target");
				if (target > 0)
				{
					targets = new[] { target };
				}
			}
			// Drops non-positive ids, removes duplicates keeping the first occurrence, and caps
			// the list at three: [4,0,4,9,2,5] becomes [4,9,2].
			targets = NormalizeVoteTargetsForDestinyArenaCup(targets);

			string err = CheckVote(self, role, round, targets);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}

			// 检查是否可以投票
			if (!ZoneDestinyArenaCupState.IsVote(self.Timer.State))
			{
				return ResponseUtil.CommonError("ZoneCup_Vote_Expired");
			}

			// 记录发出去的字段
			args.Set("targets", targets);
			args.Set("num", 0);
			args.Set("role", role.Guid);
			args.Set("name", role.Name);
			args.Set("dist", role.Figure.DistId);

			// 发到跨服
			DData route = await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17207, args);
			// 发起失败
			if (!ErrType.IsSuccess(route))
			{
				return route;
			}
			// The previous vote is read before SetVote overwrites it, so task record 1150 counts
			// only the first vote in a round.
			int[] voted = role.DestinyArenaCupInfo.GetVote(round);
			if (voted == null || voted.Length == 0)
			{
				role.AddTaskRecord(1150, 1);
			}

			// 记录投票值
			role.DestinyArenaCupInfo.SetVote(round, targets);

			// 发起成功
			return route;
		}

		private static string CheckVote(this DestinyArenaCupMatchComponent self, Role role,
			int round, int[] targets)
		{
			if (!role.IsUnlock(165))
			{
				return "NotOpen";
			}

			if (round <= 0)
			{
				return "ZoneCup_Vote_Expired";
			}

			if (targets == null || targets.Length == 0)
			{
				return "Data_Error";
			}

			return null;
		}

		private static int[] NormalizeVoteTargetsForDestinyArenaCup(int[] targets)
		{
			if (targets == null || targets.Length == 0)
			{
				return Array.Empty<int>();
			}

			return targets.Where(v => v > 0).Distinct().Take(3).ToArray();
		}

		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_VOTE_LIST(
			this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			if (!self.IsValid())
			{
				return ResponseUtil.Success;
			}

			// A client holding an older Version gets Data_Expired instead of data from another
			// cup.
			long version = args.QueryLong("version", 0);
			if (version != self.Version)
			{
				return ResponseUtil.CommonError("Data_Expired");
			}

			if (self.Timer.IsGreaterOrEqual(1))
			{
				await self.UpdateVoteList();
			}

			// 前几名没有投票列表
			if (self.VoteList == null)
			{
				// The list can still be null here when the fetch failed or returned no "datas".
				return ResponseUtil.CommonError("Data_Failed");
			}

			return new DData("datas", self.VoteList.ToArray());
		}

		/// <summary>
		/// 请求拉取投票列表
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		private static async ETTask UpdateVoteList(this DestinyArenaCupMatchComponent self)
		{
			// Refetches when the cache is older than 3000 DateMgr.Game.Now units or empty. With
			// cookie 10000, now 12500 reuses the cache and 13001 fetches. A failed fetch keeps the
			// old list and cookie.
			if (DateMgr.Game.Now - self.VoteCookie > 3000 || self.VoteList == null)
			{
				var route = await Api.Zone.SendZone(
					SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
					17208, DData.Empty);
				if (ErrType.IsSuccess(route))
				{
					var datas = route.QueryDataArray("datas");
					if (datas != null)
					{
						self.VoteList = datas;
						self.VoteCookie = DateMgr.Game.Now;
					}
				}
			}
		}

		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_VOTE_MATCH(this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			if (!self.IsValid())
			{
				return ResponseUtil.Success;
			}

			long version = args.QueryLong("version", 0);
			if (version != self.Version)
			{
				return ResponseUtil.CommonError("Data_Expired");
			}

			// The vote round comes from the timer state. A round of 0 or less returns Success with
			// no data; otherwise the round is written into args before forwarding.
			int round = ZoneDestinyArenaCupState.GetVoteRound(self.Timer.State);
			if (round <= 0)
			{
				return ResponseUtil.Success;
			}

			args.Set("round", round);
			DData route = await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17209, args);

			return route;
		}

		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_MY_MATCH(this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			if (!self.IsValid())
			{
				return ResponseUtil.Success;
			}

			// The player's own match is forwarded only while the timer is within IsInRange(11,
			// 32832).
			if (!self.Timer.IsInRange(11, 32832))
			{
				return ResponseUtil.Success;
			}

			DData route = await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17213,
				new DData("guid", role.Guid));

			return route;
		}

		/// <summary>
		/// 隐士会更新战力
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_UPDATE_TEAM(this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			// Unlike the other handlers, an invalid component here is reported as Data_Expired
			// rather than Success.
			if (!self.IsValid())
			{
				return ResponseUtil.CommonError("Data_Expired");
			}
			// 本期用的防守
			if (!self.Timer.IsInRangeNoEnd(1, 11))
			{
				return ResponseUtil.CommonError("Data_Expired");
			}

			var inner = new DData("guid", role.Guid, "team", role.Player.GetDestinyArenaCupTeamSnapshot());

			DData route = await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17214,
				inner);
			return route;
		}

		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_LOAD_GROUPS(
			this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			if (!self.IsValid())
			{
				return ResponseUtil.Success;
			}

			DData route = await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17211,
				args);

			return route;
		}

		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_LOAD_MATCH(
			this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			if (!self.IsValid())
			{
				return ResponseUtil.Success;
			}

			DData route = await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17212,
				args);

			return route;
		}

		public static async ETTask<DData> CMD_ZONE_DESTINYARENA_CUP_RANK(
			this DestinyArenaCupMatchComponent self, Role role, DData args)
		{
			if (!role.IsUnlock(165))
			{
				return ResponseUtil.CommonError("NotOpen");
			}

			if (!self.IsValid())
			{
				return ResponseUtil.Success;
			}

			DData route = await Api.Zone.SendZone(
				SingleComponent<DestinyArenaComponent>.Instance.GetVersion(),
				17216,
				args);

			return route;
		}
		public static async ETTask<DData> CMD_CS2G_ZONEDESTINYARENACUP_VOTE(
			this DestinyArenaCupMatchComponent self, Role role, string me, DData args)
		{
			// Acknowledges with Success and changes no state.
			return ResponseUtil.Success;
		}

		public static async ETTask MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE(
			this DestinyArenaCupMatchComponent self, DData args)
		{
			// Missing keys become 0. A Version of 0 leaves the timer as it is; a positive Version
			// that differs from StartTime rebuilds the timer from it. The broadcast that follows
			// passes updated true, which forces every role's info to be rebuilt while keeping its
			// votes.
			self.Version = args.QueryLong("version", 0);
			self.Number = args.QueryInt("num", 0);
			self.LastNumber = args.QueryInt("last", 0);
			if (self.Version > 0 &&
				self.Timer.StartTime != self.Version)
			{
				CreateTimer(self, self.Version);
			}

			// 玩家身上
			SingleComponent<PlayerComponent>.Instance.BroadcastAction(
				(r) => self.Sync(r, true),
				"SyncRemote");

			await ETTask.CompletedTask;
		}

		public static async ETTask MSG_CS2G_ZONEDESTINYARENACUP_RESET(
			this DestinyArenaCupMatchComponent self, DData args)
		{
			self.Reset();
			await ETTask.CompletedTask;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long GetCupVersion(this DestinyArenaCupMatchComponent self)
		{
			return self.Timer.StartTime;
		}

		private static DData GetDestinyArenaCupTeamSnapshot(this Player player)
		{
			// The same three-defence-team payload serves both UpdateTeam and the client update
			// command.
			return new DData(
				"p1", player.GetTeamDb(TeamType.DestinyArenaCupDefend1),
				"p2", player.GetTeamDb(TeamType.DestinyArenaCupDefend2),
				"p3", player.GetTeamDb(TeamType.DestinyArenaCupDefend3));
		}

		/// <summary>
		/// Normalizes targets the same way as the vote handler. num must be 0 to 1000; a positive
		/// num must be a multiple of 10 and no more than VoteCoin. num 25 gives Data_Error, and num
		/// 30 with VoteCoin 20 gives ZoneCup_Lack_VoteItem.
		/// </summary>
		public static string CheckVote(this DestinyArenaCupMatchComponent self, Role role, int round, int[] targets, int num)
		{
			if (!role.IsUnlock(165))
			{
				return "NotOpen";
			}

			if (round <= 0)
			{
				return "ZoneCup_Vote_Expired";
			}

			targets = targets?.Where(v => v > 0).Distinct().Take(3).ToArray();
			if (targets == null || targets.Length == 0 || targets.Length > 3)
			{
				return "Data_Error";
			}

			if (num < 0 || num > 1000)
			{
				return "Data_Error";
			}

			// 扣除道具检测
			if (num > 0)
			{
				// 每次扣除的数量必须是10的整数倍
				if (num % 10 != 0)
				{
					return "Data_Error";
				}

				if (role.DestinyArenaCupInfo.VoteCoin < num)
				{
					return "ZoneCup_Lack_VoteItem";
				}
			}

			return null;
		}
	}
}
