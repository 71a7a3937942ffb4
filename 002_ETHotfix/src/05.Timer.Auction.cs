/*
 * Timer callbacks for the auction phases, plus settlement and delivery helpers. Lots are created
 * as faction lots from each faction's rank. The faction result phase pays winners and records
 * per-faction sale totals, which later set each member's dividend. World prepare moves unbid
 * faction lots into the world auction, and the world result phase pays world winners and all
 * accumulated refunds. Deliveries are grouped by app id and sent in parallel. The phases that
 * change auction data do nothing while the war is inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public partial class AreaCampWarServiceProxy
    {
        /// <summary>
        /// For each faction rank record, creates one lot per config of that rank and tags it with
        /// the faction id carried in rank.Payload.
        /// </summary>
        void OnAuctionBegin(ChainTimer timer)
        {
            Trace("初始化拍卖流程");

            if (!self.Data.IsActive)
                return;

            var category = CampWarAuctionLotConfigCategory.Instance;
            var ranks = QueryFactionRankRecords();
            foreach (var rank in ranks)
            {
                foreach (var config in category.GetByRank(rank.Rank))
                {
                    var lot = self.Data.AuctionLots.NewLot(config.Id);
                    lot.FactionId = (int)rank.Payload;
                    lot.Status = (int)CampWarAuctionType.FACTION;
                }
            }
        }

        void OnAuctionFactionPrepareBegin(ChainTimer timer) => Trace("进入阵营拍卖准备阶段");

        void OnAuctionFactionBiddingBegin(ChainTimer timer) => Trace("进入阵营拍卖竞价阶段");

        async ETTask OnAuctionFactionResultBegin(ChainTimer timer)
        {
            Trace("进入阵营拍卖结果阶段");

            if (!self.Data.IsActive)
                return;

            // The timer's node time is used as the one timestamp for every delivery in this
            // settlement.
            var deliveries = SettleFactionAuction(timer.GetNodeTime());
            await SendAuctionDeliveriesAsync(deliveries);
        }

        /// <summary>
        /// Adds a win delivery for each faction lot with a bidder and sums winning prices per
        /// faction. The stack array is indexed by faction id, so ids must be 0 to 4 or indexing
        /// throws. The sum is checked, so overflow throws OverflowException. Every faction's total
        /// is overwritten, with 0 when nothing sold, so repeated runs give the same totals.
        /// </summary>
        List<CampWarAuctionDeliveryData> SettleFactionAuction(long time)
        {
            var deliveries = new List<CampWarAuctionDeliveryData>(((DContainer)self.Data.AuctionLots).Count);
            Span<long> factionAmounts = stackalloc long[5];
            foreach (AreaCampWarAuctionLot lot in ((DContainer)self.Data.AuctionLots).Values)
            {
                if (lot.Status != (int)CampWarAuctionType.FACTION || string.IsNullOrEmpty(lot.Bidder))
                    continue;
                deliveries.Add(BuildWinDelivery(lot, CampWarAuctionType.FACTION, time));
                factionAmounts[lot.FactionId] = checked(factionAmounts[lot.FactionId] + lot.BidPrice);
            }
            foreach (AreaCampWarFaction faction in ((DContainer)self.Data.Factions).Values)
            {
                var amount = factionAmounts[faction.Id];
                faction.AuctionTotalAmount = amount;
            }
            return deliveries;
        }

        /// <summary>
        /// The dividend depends only on the faction's total, so every member of a faction gets the
        /// same amount.
        /// </summary>
        static long CalculateAuctionDividend(AreaCampWarFaction faction, AreaCampWarMember member)
        {
            return AreaCampWarConfig.CalculateAuctionDividend(faction.AuctionTotalAmount);
        }

        /// <summary>
        /// Pays each faction member the gap between the faction's dividend target and what the
        /// member has already claimed. Example: target 300, claimed 120 gives a delivery of 180 and
        /// sets claimed to 300. A second run then finds no gap and sends nothing.
        /// </summary>
        async ETTask OnCompensationBegin(ChainTimer timer)
        {
            Trace("进入拍卖奖励补发阶段");
            if (!self.Data.IsActive)
                return;
            var deliveries = new List<CampWarAuctionDeliveryData>();
            var time = timer.GetNodeTime();
            foreach (AreaCampWarFaction faction in ((DContainer)self.Data.Factions).Values)
            {
                var targetTotal = AreaCampWarConfig.CalculateAuctionDividend(faction.AuctionTotalAmount);
                foreach (var member in self.Data.Members.GetFactionMembers(faction.Id))
                {
                    // 拍卖领取和历史补发都累计到同一金额，重复执行或途中领取只补缺口。
                    var missingAmount = targetTotal - member.ClaimedAuctionDividend;
                    if (missingAmount <= 0)
                        continue;

                    // The claim is recorded before the deliveries are sent, so a later run of this
                    // phase sees no gap for this member.
                    member.ClaimedAuctionDividend = targetTotal;
                    deliveries.Add(new CampWarAuctionDeliveryData
                    {
                        Guid = member.Guid,
                        Type = (int)CampWarAuctionAssetType.Dividend,
                        Amount = missingAmount,
                        Time = time
                    });
                }
            }
            await SendAuctionDeliveriesAsync(deliveries);
        }

        void OnAuctionWorldPrepareBegin(ChainTimer timer)
        {
            Trace("进入世界拍卖准备阶段");

            if (!self.Data.IsActive)
                return;

            // 各个世界拍卖位若阵营无人竞价，便会在下一阶段无缝流转。
            var worldCount = 0;
            // Counts lots already in the world auction plus faction lots nobody bid on. Those are
            // switched to world and version-bumped, so clients holding the old version refetch
            // before bidding.
            foreach (AreaCampWarAuctionLot lot in ((DContainer)self.Data.AuctionLots).Values)
            {
                if (lot.Status == (int)CampWarAuctionType.WORLD)
                {
                    ++worldCount;
                    continue;
                }
                if (lot.Status != (int)CampWarAuctionType.FACTION || !string.IsNullOrEmpty(lot.Bidder))
                    continue;
                lot.Status = (int)CampWarAuctionType.WORLD;
                lot.TouchVersion();
                ++worldCount;
            }
            // The resulting world lot count is stored before PushEntryNotice so the notice can
            // report it.
            self.Data.WorldAuctionLotCount = worldCount;
            PushEntryNotice();
        }

        void OnAuctionWorldBiddingBegin(ChainTimer timer) => Trace("进入世界拍卖竞价阶段");

        /// <summary>
        /// Delivers every world lot that has a bidder, plus every positive refund balance. There is
        /// one refund balance per player, so refunds from outbids in the faction auction are also
        /// paid out here. The refund amount is whatever ClaimRefund returns.
        /// </summary>
        async ETTask OnAuctionWorldResultBegin(ChainTimer timer)
        {
            Trace("进入世界拍卖结果阶段");

            if (!self.Data.IsActive)
                return;

            // Auction流程使用Timer真实节点时间，这里只需要一个统一时间戳
            var time = timer.GetNodeTime();
            var deliveries = new List<CampWarAuctionDeliveryData>(self.Data.AuctionLots.Lots.Count);
            foreach (var lot in self.Data.AuctionLots.Lots.Values)
            {
                if (lot.Status != (int)CampWarAuctionType.WORLD || string.IsNullOrEmpty(lot.Bidder))
                    continue;
                deliveries.Add(BuildWinDelivery(lot, CampWarAuctionType.WORLD, time));
            }
            foreach (var player in self.Data.AuctionPlayers.Players.Values)
            {
                if (player.RefundAmount <= 0)
                    continue;
                deliveries.Add(new CampWarAuctionDeliveryData
                {
                    Guid = player.Guid,
                    Type = (int)CampWarAuctionAssetType.Refund,
                    Amount = player.ClaimRefund(),
                    Time = time
                });
            }
            await SendAuctionDeliveriesAsync(deliveries);
        }

        void ClearAuctionData()
        {
            ((DContainer)self.Data.AuctionLots).Clear();
            ((DContainer)self.Data.AuctionPlayers).Clear();
        }

        /// <summary>
        /// The item and count come from the lot's config, and the price is the winning bid.
        /// </summary>
        CampWarAuctionDeliveryData BuildWinDelivery(AreaCampWarAuctionLot lot, CampWarAuctionType type, long time)
        {
            var config = CampWarAuctionLotConfigCategory.Instance.Get(lot.Id);
            return new CampWarAuctionDeliveryData
            {
                Guid = lot.Bidder,
                Type = (int)CampWarAuctionAssetType.Lot,
                AuctionType = (int)type,
                ItemId = config.ItemId,
                ItemNum = config.ItemNum,
                Price = lot.BidPrice,
                Time = time
            };
        }

        /// <summary>
        /// Groups deliveries by the app id taken from each guid, then sends one batch per app in
        /// parallel and waits for all of them. The profile version is read once, so every batch
        /// carries the same version. An empty list returns before any work.
        /// </summary>
        async ETTask SendAuctionDeliveriesAsync(List<CampWarAuctionDeliveryData> deliveries)
        {
            if (deliveries.Count == 0)
                return;

            var groups = new Dictionary<int, List<CampWarAuctionDeliveryData>>();
            foreach (var delivery in deliveries)
            {
                var appId = delivery.Guid.AppId();
                if (!groups.TryGetValue(appId, out var guids))
                {
                    guids = new List<CampWarAuctionDeliveryData>();
                    groups.Add(appId, guids);
                }
                guids.Add(delivery);
            }

            var version = self.Data.Profile.Version;
            using (MultiTask task = MultiTask.Create())
            {
                foreach (var kv in groups)
                {
                    task.Add(SendAuctionDeliveryAsync(kv.Key, kv.Value, version));
                }
                await task.Run();
            }
        }
    }
}
