/*
 * Zone ranking of type T1003_Dan with period 1. Its server is chosen by the dan season, and its
 * reward step sends a second mail carrying the bonus of the player's dan.
 */
using ETModel;

namespace ETHotfix
{
    class ZoneRankingDan : AZoneRankHandler
    {
        public override int Type => RankType.T1003_Dan;
        protected override int Period => 1;

        protected string m_RankTitle = App.ToLocalize("Mail_ZoneDanRewardTitle1");
        protected string m_DanTitle = App.ToLocalize("Mail_ZoneDanRewardTitle2");

        protected override CrossServerConfig GetZoneServer(int subType, long rankDate)
        {
            // Without a positive rankDate, the server follows the current dan season from
            // CupMatchComponent. A positive rankDate is mapped through GetRankDate instead.
            long date = CupMatchSystem.GetDanSeason(SingleComponent<CupMatchComponent>.Instance);
            if (rankDate > 0)
                date = GetRankDate(subType, rankDate);

            return App.GameServerConfig.GetZoneServer(date);
        }

        protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime)
        {
            return score > 0 && role.IsUnlock(103);
        }

        protected override void Resolve(RankMember member, DData figure)
        {
            base.Resolve(member, figure);
            member.Payload = (int) figure.QueryLong("mpw", 0);
        }

        protected override void SendRankBonus(RankConfig config, RankBonusConfig bonusConfig,
            RankRecord data, long rankDate, long bonusTime, int balanceType)
        {
            base.SendRankBonus(config, bonusConfig, data, rankDate, bonusTime, balanceType);

            // After the normal rank reward, the dan config is looked up by the score cast to int
            // and by the rank. Without a config or a bonus attachment, no second mail is sent.
            var danConfig = ZoneDanConfigCategory.Instance.GetConfig((int)data.Score, data.Rank);
            if (danConfig == null)
                return;

            var attach = danConfig.GetRankBonus();
            if(attach == null)
                return;
            
            // The second mail uses the dan title, content naming the config's CR_Name entry, and
            // bonusTime as its send time, and it goes to the ranked player's Guid.
            MailComponentSystem.Post(
                Mail.Personal.Create(m_DanTitle, Mail.Localize("Mail_ZoneDanRewardContent2", "CR_Name"+danConfig.Id))
                    .SetAttach(attach, "跨服段位赛")
                    .SetSendTime(bonusTime), data.Guid);
        }

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            return m_RankTitle;
        }

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            return App.ToLocalize("Mail_ZoneDanRewardContent1", record.Rank);
        }
    }
}
