/*
 * Permission checks and response builders for the auction commands and phases. Whether a lot can
 * be bid on or viewed depends on its type, the caller's faction and the current timer state, which
 * is 0 when there is no timer. The builders copy lot state into the full listing form or the
 * smaller push form used after a bid.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public partial class AreaCampWarServiceProxy
    {
        /// <summary>
        /// Faction lots need a member of the lot's faction and the faction bidding state. World
        /// lots only need the world bidding state, so a null member may still bid on them. Any
        /// other status returns false.
        /// </summary>
        bool CanBidAuctionLot(AreaCampWarAuctionLot lot, AreaCampWarMember member)
        {
            var state = self.Timer?.State ?? 0;
            // 开拍和结算属于锁定窗口，阵营拍卖还需要玩家属于对应阵营。
            if (lot.Status == (int)CampWarAuctionType.FACTION)
                return member != null && CampWarState.CanBidFactionAuction(state) && member.FactionId == lot.FactionId;
            return lot.Status == (int)CampWarAuctionType.WORLD && CampWarState.CanBidWorldAuction(state);
        }

        /// <summary>
        /// Uses the same rules as bidding, but checks the query states instead of the bidding
        /// states.
        /// </summary>
        static bool CanViewAuctionLot(AreaCampWarAuctionLot lot, AreaCampWarMember member, int state)
        {
            if (lot.AuctionType == (int)CampWarAuctionType.FACTION)
                return member != null && CampWarState.CanQueryFactionAuction(state) && member.FactionId == lot.FactionId;
            return lot.AuctionType == (int)CampWarAuctionType.WORLD && CampWarState.CanQueryWorldAuction(state);
        }

        /// <summary>
        /// Lots with faction status count as settled from state 11, and all others from state 14.
        /// </summary>
        static bool IsAuctionLotSettled(AreaCampWarAuctionLot lot, int state)
        {
            return lot.Status == (int)CampWarAuctionType.FACTION
                ? state >= 11
                : state >= 14;
        }

        /// <summary>
        /// The full listing form, which adds item and start price from the config to the lot's live
        /// bid fields.
        /// </summary>
        static CampWarAuctionLotData BuildAuctionLotData(AreaCampWarAuctionLot lot, CampWarAuctionLotConfig config)
        {
            return new CampWarAuctionLotData
            {
                LotId = lot.Id,
                FactionId = lot.FactionId,
                AuctionType = lot.AuctionType,
                ItemId = config.ItemId,
                ItemNum = config.ItemNum,
                StartPrice = config.StartPrice,
                BidPrice = lot.BidPrice,
                Version = lot.Version,
                Bidder = lot.Bidder,
                BidderName = lot.BidderName
            };
        }

        /// <summary>
        /// Carries only the fields a bid changes, for version checks and broadcasts after each bid.
        /// </summary>
        static CampWarAuctionLotPushData BuildAuctionLotPushData(AreaCampWarAuctionLot lot)
        {
            return new CampWarAuctionLotPushData
            {
                LotId = lot.Id,
                Version = lot.Version,
                BidPrice = lot.BidPrice,
                Bidder = lot.Bidder,
                BidderName = lot.BidderName
            };
        }
    }
}
