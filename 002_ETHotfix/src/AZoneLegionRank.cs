/*
 * Ranks legions on the cross-server zone leaderboard, always using the app's configured cross
 * server. An entry qualifies only when zones are supported and its score is positive. Member name,
 * icon, level (default 1) and dist are filled from the legion figure record. Merging copies
 * records from another zone's Redis connection and logs the count.
 */
using ETModel;
using System;

namespace ETHotfix
{
	/// <summary>
	/// 战区排行榜跨服军团基类
	/// </summary>
	public abstract class AZoneLegionRank : AZoneRankHandler
	{
		protected override CrossServerConfig GetZoneServer(int subType, long rankDate)
		{
			return App.Config.CrossServer;
		}

		protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime)
		{
			return VER.IsSupportZone && score > 0L;
		}

		protected override void Resolve(RankMember member, DData figure)
		{
			member.Name = figure.QueryString("name", null);
			member.Icon = figure.QueryInt("icon");
			member.LegionLevel = figure.QueryInt("level", 1);
			member.Dist = figure.QueryInt("dist");
		}

		public override async ETTask ResolveAsync(int subType, RankMember member)
		{
			var figure = Api.Legion.GetFigure(member.Guid);
			// A legion with no figure record leaves the member's fields untouched instead of
			// failing.
			if (figure != null)
			{
				this.Resolve(member, figure);
			}

			await ETTask.CompletedTask;
		}

		public override async ETTask ResolveAsync(int subType, RankMember[] members)
		{
			Api.Legion.Resolve<RankMember>(members, AIRankHandler.Selector, this.Resolve);
			await ETTask.CompletedTask;
		}

		public override async ETTask MergeAsync(CrossServerConfig source)
		{
			var records = await this.CopyFromAsync(source.GetRedisConnection(), 0, 0);
			Log.Event($"[排行榜-{this.Type}] 从战区 [{source.Id}] 合并 {records} 条记录");
		}
	}
}
