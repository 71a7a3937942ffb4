/*
 * Base for the camp-war area boards. All of them route to service 81 and use limited periods.
 * After the base member resolution, each member's Payload is set to its faction id, taken from the
 * camp-war service's member data.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public abstract class AreaRankingCampWar : AAreaRankHandler
    {
        protected override int Service => 81;
        protected override int Period => (int)PeriodType.Limited;

        /// <summary>
        /// A missing season start, zero or negative, throws ArgumentOutOfRangeException. Any
        /// positive time is used as the period start unchanged.
        /// </summary>
        protected override long GetLimitedStartTime(int subType, long time)
        {
            if (time <= 0)
                throw new ArgumentOutOfRangeException(nameof(time), "余烬纷争限时排行必须传入赛季开始时间");
            return time;
        }

        public override async ETTask ResolveAsync(int subType, RankMember member)
        {
            if (member == null)
            {
                await ETTask.CompletedTask;
                return;
            }
            await base.ResolveAsync(subType, member);
            ResolveFactionPayload(subType, member);
        }

        public override async ETTask ResolveAsync(int subType, RankMember[] members)
        {
            if (members == null)
            {
                await ETTask.CompletedTask;
                return;
            }
            await base.ResolveAsync(subType, members);
            // The service is looked up once for the whole array. If none is found, members keep
            // only what the base resolution filled in.
            var service = PlayServiceSystem.GetService<AreaCampWarService>(SingleComponent<AreaPlayServiceComponent>.Instance, subType);
            if (service == null)
                return;
            foreach (var member in members)
                ResolveFactionPayload(service, member);
        }

        protected void ResolveFactionPayload(int subType, RankMember member)
        {
            var service = PlayServiceSystem.GetService<AreaCampWarService>(SingleComponent<AreaPlayServiceComponent>.Instance, subType);
            ResolveFactionPayload(service, member);
        }

        protected void ResolveFactionPayload(AreaCampWarService service, RankMember member)
        {
            var component = service?.Data?.Members;
            if (component == null || member == null)
                return;

            // Members not found in the camp-war data keep their existing Payload.
            var player = component.GetMember(member.Guid);
            if (player != null)
                member.Payload = player.FactionId;
        }
    }
}
