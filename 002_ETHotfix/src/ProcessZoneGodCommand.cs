/*
 * Handles server pushes for the cross-server god region, each IPushHandler run against one role
 * with a DData payload. The battle-power push only forwards rank and power to
 * CastlePeakSystem.NotifyGodRank. Every other handler turns the payload into reward mail posted
 * through MailComponentSystem to role.Guid, stamped with the send time carried in the push.
 * Season, daily and host-daily rewards look up a config row by rank and skip that mail when no row
 * exists, while the blessing and reissue handlers build gold and exp bonus lists straight from
 * amounts in the payload. Mail titles and most bodies are localized once into readonly fields when
 * a handler instance is created.
 */
using System;
using ETModel;

namespace ETHotfix
{
    //跨服神域战力数据更新
    public class PushZoneGodBattle : IPushHandler
    {
        public override string Name => "PushZoneGodBattle";

        public override async ETTask Run(Role role, DData args)
        {
            // Payload keys are positional: p1 carries the rank and p2 the battle power.
            // NotifyGodRank takes them in the opposite order, power first.
            int rank = args.QueryInt("p1");
            long Battle = args.QueryLong("p2");
            CastlePeakSystem.NotifyGodRank(SingleComponent<CastlePeakComponent>.Instance, role, Battle, rank);
            // Nothing above awaits, so the method completes synchronously; the await only
            // satisfies the async signature.
            await ETTask.CompletedTask;
        }
    }

    //跨服神域赛季奖励
    public class PushZoneGodSeason : IPushHandler
    {
        public override string Name => "PushZoneGodSeason";

        public override async ETTask Run(Role role, DData args)
        {
            int rank = args.QueryInt("rank");
            long time = args.QueryLong("time");
            // The rank is the config key; a rank with no row produces no mail and no error.
            var cfg = GodRegionSeasonRewardConfigCategory.Instance.Get(rank);
            if (cfg != null)
            {
                string senderStr = "跨服神域";
                string mailTile = Mail_GodRegionSeasonRewardTitle;
                // The body key is localized on every push with the rank passed as its argument,
                // while the title was localized once when the handler was built.
                string mailContent = Mail.Localize(Mail_GodRegionSeasonRewardContent, rank);
                var bonusList = cfg.GetBonusList();
                // SetSendTime takes the time from the payload rather than the moment of posting.
                MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(time), role.Guid);
            }
            await ETTask.CompletedTask;
        }
        /// <summary>
        /// Localized once at construction, whereas the content field below stays a raw key until
        /// each Run passes it to Mail.Localize with the rank.
        /// </summary>
        readonly string Mail_GodRegionSeasonRewardTitle = Mail.Localize("Mail_GodRegionSeasonRewardTitle");

        readonly string Mail_GodRegionSeasonRewardContent = "Mail_GodRegionSeasonRewardContent";
    }

    //跨服神域每日奖励
    public class PushZoneGodDaily : IPushHandler
    {
        public override string Name => "PushZoneGodDaily";

        public override async ETTask Run(Role role, DData args)
        {
            int rank = args.QueryInt("rank");
            long time = args.QueryLong("time");
            // Same flow as the season handler, but the rank is looked up in the daily reward
            // table.
            var cfg = GodRegionDailyRewardConfigCategory.Instance.Get(rank);
            if (cfg != null)
            {
                string senderStr = "跨服神域";
                string mailTile = Mail_GodRegionDailyRewardTitle;
                string mailContent = Mail.Localize(Mail_GodRegionDailyRewardContent, rank);
                var bonusList = cfg.GetBonusList();
                MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(time), role.Guid);
            }
            await ETTask.CompletedTask;
        }

        readonly string Mail_GodRegionDailyRewardTitle = Mail.Localize("Mail_GodRegionDailyRewardTitle");

        readonly string Mail_GodRegionDailyRewardContent = "Mail_GodRegionDailyRewardContent";
    }

    //跨服神域霸主每日奖励
    public class PushZoneGodHostDaily : IPushHandler
    {
        public override string Name => "PushZoneGodHostDaily";

        public override async ETTask Run(Role role, DData args)
        {
            int rank = args.QueryInt("rank");
            long time = args.QueryLong("time");
            // Two independent payouts follow: first the host's own product from this config row,
            // then any make-up amounts carried in g and e. Either, both or neither may send a
            // mail.
            var cfg = GodRegionHostRewardConfigCategory.Instance.Get(rank);
            if (cfg != null)
            {//霸主产出
                var addition = role.CastlePeakInfo.GetVipAddition();
                // CalcHostProduct combines the config's GlodNum with the role's VIP addition; a
                // result of zero or less skips this first mail.
                var gold = ZoneGodConfig.CalcHostProduct(cfg.GlodNum, addition);
                if (gold > 0)
                {
                    string senderStr = "跨服神域";
                    string mailTile = Mail__GodRegionHostRewardTitle;
                    string mailContent = Mail__GodRegionHostRewardContent;
                    // The product is paid as a single bonus entry of item 1138 for the computed
                    // amount.
                    var bonusList = new[] { BonusInfo.Export(1138, gold) };
                    MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(time), role.Guid);
                }
            }
            {//发放补领奖励
                // This block runs whether or not a host config row was found, since it depends
                // only on the payload.
                var gold = args.QueryInt("g");
                var exp = args.QueryInt("e");
                DData[] bonusList = null;
                // Each amount is included only if positive. For example, g=0 and e=50 yields just
                // the 1131 entry, while g=0 and e=0 leaves the list null so no reissue mail is
                // sent.
                if (gold > 0 && exp > 0)
                {
                    bonusList = new[] { BonusInfo.Export(1138, gold), BonusInfo.Export(1131, exp) };
                }
                else if (gold > 0)
                {
                    bonusList = new[] { BonusInfo.Export(1138, gold) };
                }
                else if (exp > 0)
                {
                    bonusList = new[] { BonusInfo.Export(1131, exp) };
                }
                if (bonusList != null)
                {
                    string senderStr = "跨服神域";
                    string mailTile = Mail_GodRegionHostReissue;
                    string mailContent = Mail_GodRegionHostReissueContent;
                    MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(time), role.Guid);
                }
            }
            await ETTask.CompletedTask;
        }

        readonly string Mail__GodRegionHostRewardTitle = Mail.Localize("Mail_GodRegionHostRewardTitle");
        readonly string Mail__GodRegionHostRewardContent = Mail.Localize("Mail_GodRegionHostRewardContent");

        readonly string Mail_GodRegionHostReissue = Mail.Localize("Mail_GodRegionHostReissue");

        readonly string Mail_GodRegionHostReissueContent = Mail.Localize("Mail_GodRegionHostReissueContent");
    }

    //跨服神域祝福奖励
    public class PushZoneGodBless : IPushHandler
    {
        public override string Name => "PushZoneGodBless";

        public override async ETTask Run(Role role, DData args)
        {
            // Amounts come from keys g and e; the flag s, read below, only picks the title and
            // body pair.
            var gold = args.QueryInt("g");
            var exp = args.QueryInt("e");
            DData[] bonusList = null;
            if (gold > 0 && exp > 0)
            {
                bonusList = new[] { BonusInfo.Export(1138, gold), BonusInfo.Export(1131, exp) };
            }
            else if (gold > 0)
            {
                bonusList = new[] { BonusInfo.Export(1138, gold) };
            }
            else
            {
                bonusList = new[] { BonusInfo.Export(1131, exp) };
            }
            if (bonusList != null)
            {
                // When s is true the first title/body pair is used, otherwise the second; the
                // bonus list itself does not depend on s.
                bool bSuccess = args.QueryBoolean("s");
                string senderStr = "跨服神域";
                string mailTile = bSuccess ? Mail_GodRegionBlessingSettle1 : Mail_GodRegionBlessingSettle2;
                string mailContent = bSuccess ? Mail_GodRegionBlessingSettlContent1: Mail_GodRegionBlessingSettlContent2;
                // Read as a long from the payload and passed straight to SetSendTime.
                var time = args.QueryLong("time");
                MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(time), role.Guid);
            }
            await ETTask.CompletedTask;
        }

        readonly string Mail_GodRegionBlessingSettle1 = Mail.Localize("Mail_GodRegionBlessingSettle1");

        readonly string Mail_GodRegionBlessingSettlContent1 = Mail.Localize("Mail_GodRegionBlessingSettlContent1");

        readonly string Mail_GodRegionBlessingSettle2 = Mail.Localize("Mail_GodRegionBlessingSettle2");

        readonly string Mail_GodRegionBlessingSettlContent2 = Mail.Localize("Mail_GodRegionBlessingSettlContent2");
    }

    //跨服神域消耗祝福奖励
    public class GodRegionBlessingSettleResult : IPushHandler
    {
        public override string Name => "GodRegionBlessingSettleResult";

        /// <summary>
        /// Unlike PushZoneGodBless, exp is read from key f, and the mail variant depends on whether
        /// exp is positive rather than on a flag. With f=20 the first pair is sent; with f=0 and
        /// g=100 the second pair is sent.
        /// </summary>
        public override async ETTask Run(Role role, DData args)
        {
            var gold = args.QueryInt("g");
            var exp = args.QueryInt("f");
            DData[] bonusList = null;
            if (gold > 0 && exp > 0)
            {
                bonusList = new[] { BonusInfo.Export(1138, gold), BonusInfo.Export(1131, exp) };
            }
            else if (gold > 0)
            {
                bonusList = new[] { BonusInfo.Export(1138, gold) };
            }
            else
            {
                bonusList = new[] { BonusInfo.Export(1131, exp) };
            }
            if (bonusList != null)
            {
                if (exp > 0)
                {
                    string senderStr = "跨服神域";
                    string mailTile = Mail_GodRegionBlessingSettle1;
                    string mailContent = Mail_GodRegionBlessingSettlContent1;
                    MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(args.QueryInt("time")), role.Guid);
                }
                else
                {
                    string senderStr = "跨服神域";
                    string mailTile = Mail_GodRegionBlessingSettle2;
                    string mailContent = Mail_GodRegionBlessingSettlContent2;
                    MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(args.QueryInt("time")), role.Guid);
                }
            }
            await ETTask.CompletedTask;
        }

        readonly string Mail_GodRegionBlessingSettle1 = Mail.Localize("Mail_GodRegionBlessingSettle1");

        readonly string Mail_GodRegionBlessingSettlContent1 = Mail.Localize("Mail_GodRegionBlessingSettlContent1");

        readonly string Mail_GodRegionBlessingSettle2 = Mail.Localize("Mail_GodRegionBlessingSettle2");

        readonly string Mail_GodRegionBlessingSettlContent2 = Mail.Localize("Mail_GodRegionBlessingSettlContent2");
    }

    //勇者霸主两周奖励补发
    public class GodRegionHostReissueResult : IPushHandler
    {
        public override string Name => "GodRegionHostReissueResult";

        /// <summary>
        /// Reads gold from g and exp from f, the same keys as the blessing settlement result, and
        /// always uses the reissue title and body.
        /// </summary>
        public override async ETTask Run(Role role, DData args)
        {
            var gold = args.QueryInt("g");
            var exp = args.QueryInt("f");
            DData[] bonusList = null;
            if (gold > 0 && exp > 0)
            {
                bonusList = new[] { BonusInfo.Export(1138, gold), BonusInfo.Export(1131, exp) };
            }
            else if (gold > 0)
            {
                bonusList = new[] { BonusInfo.Export(1138, gold) };
            }
            else
            {
                bonusList = new[] { BonusInfo.Export(1131, exp) };
            }
            if (bonusList != null)
            {
                string senderStr = "跨服神域";
                string mailTile = Mail_GodRegionHostReissue;
                string mailContent = Mail_GodRegionHostReissueContent;
                // The reissue title and body are localized from the same keys that
                // PushZoneGodHostDaily uses for its make-up mail.
                MailComponentSystem.Post(Mail.Personal.Create(mailTile, mailContent).SetAttach(bonusList, senderStr).SetSendTime(args.QueryLong("time")), role.Guid);
            }
            await ETTask.CompletedTask;
        }

        readonly string Mail_GodRegionHostReissue = Mail.Localize("Mail_GodRegionHostReissue");

        readonly string Mail_GodRegionHostReissueContent = Mail.Localize("Mail_GodRegionHostReissueContent");
    }
}
