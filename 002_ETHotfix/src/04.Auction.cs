/*
 * Handles three client auction commands: listing the lots the caller may see, committing a bid,
 * and toggling a watch flag. Bids use an optimistic check. The client must echo the lot's current
 * version and at least the next required price, and every accepted bid bumps the version. An
 * outbid player's price goes into a refund balance. The change is pushed to viewers, and the
 * outbid player gets a refund patch.
 */
using System;
using ETModel;
using Hotfix.__GENERATE__;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    public partial class AreaCampWarServiceProxy
    {
		/// <summary>
		/// Returns visible lots keyed by lot id. Each lot must pass CanViewAuctionLot and the
		/// per-type query window. When GetMember returns null, faction lots are hidden and only
		/// world lots can appear.
		/// </summary>
		[ServerCommand(GameCommand.G2AS_AREA_CAMPWAR_QUERY_AUCTION)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_AUCTION(DData args)
		{
		    await ETTask.CompletedTask;
            var state = self.Timer?.State ?? 0;
		    if (!CampWarState.CanQueryAuction(state))
		        return ResponseUtil.CommonError("CampWar_AuctionNotOpen");
            var member = GetMember(args);
            var data = new DIntTable("lots");
            // 只让当前阵营和玩家看到所属场次，避免公开窗口泄露未参与方信息。
            foreach (AreaCampWarAuctionLot lot in ((DContainer)self.Data.AuctionLots).Values)
            {
                if (!CanViewAuctionLot(lot, member, state))
                    continue;

                if (lot.AuctionType == (int)CampWarAuctionType.FACTION && !CampWarState.CanQueryFactionAuction(state))
                    continue;
                if (lot.AuctionType == (int)CampWarAuctionType.WORLD && !CampWarState.CanQueryWorldAuction(state))
                    continue;

                // Lots are created with their config id as lot id, so the config is looked up by
                // lot.Id.
                var config = CampWarAuctionLotConfigCategory.Instance.Get(lot.Id);
                data.Add(lot.Id, BuildAuctionLotData(lot, config).ToDData());
            }
            return new DData("lots", data);
		}

		/// <summary>
		/// Accepts a bid only if the caller may bid on the lot, the echoed version matches, and the
		/// amount reaches the required price. The required price is config.StartPrice for an unbid
		/// lot, otherwise GetAuctionNextPrice of the current price. A stale version or a low amount
		/// returns the lot's current push data so the client can refresh and retry.
		/// </summary>
		[ServerCommand(GameCommand.G2AS_AREA_CAMPWAR_AUCTION_COMMIT_BID)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_AUCTION_COMMIT_BID(DData args)
		{
		    await ETTask.CompletedTask;
            var lotId = args.QueryInt("lot");
            var lot = self.Data.AuctionLots.GetLot(lotId);
            var commitMember = GetMember(args);
            if (lot == null || !CanBidAuctionLot(lot, commitMember))
                return ResponseUtil.CommonError("CampWar_AuctionLotInvalid");

            var guid = args.QueryLong("me").UID();
            var config = CampWarAuctionLotConfigCategory.Instance.Get(lot.Id);
            var nextPrice = string.IsNullOrEmpty(lot.Bidder) ? config.StartPrice : AreaCampWarConfig.GetAuctionNextPrice(lot.BidPrice);
            var bidAmount = args.QueryInt("amount");
            if (lot.Version != args.QueryInt("version") || nextPrice <= 0 || bidAmount < nextPrice)
            {
                var changed = ResponseUtil.CommonError("CampWar_AuctionLotChanged");
                changed.Set("lot", BuildAuctionLotPushData(lot));
                return changed;
            }
            // Checked after price validation, so a stale bid reports a changed lot rather than the
            // limit.
            if (IsAuctionLimitReached(lot, config, guid))
                return ResponseUtil.CommonError("CampWar_AuctionLimitReached");

            // The displaced leader's price is credited to their refund balance before the lot is
            // overwritten. This also happens when the caller already led the lot and raises their
            // own bid.
            var previousGuid = lot.Bidder;
            AreaCampWarAuctionPlayer previousPlayer = null;
            if (!string.IsNullOrEmpty(previousGuid))
            {
                previousPlayer = self.Data.AuctionPlayers.GetOrNewPlayer(previousGuid);
                previousPlayer.AddRefund(lot.BidPrice);
            }
            self.Data.AuctionPlayers.GetOrNewPlayer(guid);

            lot.Bidder = guid;
            lot.BidderName = args.QueryString("name");
            lot.BidPrice = bidAmount;
            lot.BidTime = (long)DateMgr.Game.Now;
            lot.UpsertBidder(guid, bidAmount);
            // The version is bumped after all fields change, so any other client holding the old
            // version fails the check.
            lot.TouchVersion();

            var pushLot = BuildAuctionLotPushData(lot);
            // Faction lots are dispatched with their faction id, and world lots with 0.
            var dispatch = new CampWarAuctionLotDispatchData
            {
                FactionId = lot.AuctionType == (int)CampWarAuctionType.FACTION ? lot.FactionId : 0,
                Lot = pushLot
            };
            PushData((byte)CampWarPushType.AuctionLotChanged, dispatch);

            // The outbid player receives their updated refund total and refund version as a self
            // patch.
            if (previousPlayer != null)
                PostDist(previousGuid, (ushort)GameCommand.G2C_AREA_CAMPWAR_SELF_PATCH, new DData(
                    "guid", previousGuid,
                    "type", (int)CampWarSelfPatchType.AUCTION,
                    "payload", new CampWarAuctionSelfPushData
                    {
                        RefundAmount = previousPlayer.RefundAmount,
                        RefundVersion = previousPlayer.RefundVersion
                    }));

            return new DData("lot", pushLot);
		}

        // 只限制竞拍，关注和退款领取不改变轮次内的出价额度。
        bool IsAuctionLimitReached(AreaCampWarAuctionLot target, CampWarAuctionLotConfig config, string guid)
        {
            // Counts lots in the same limit group that guid currently leads and returns true once
            // that count reaches LimitCount. Example: with LimitCount 2 and two lots already led,
            // a bid on a third lot is refused. Re-bidding on a lot the player already leads is
            // always allowed, and a limit type or count of 0 or less turns the limit off.
            if (target.Bidder == guid || config.LimitType <= 0 || config.LimitCount <= 0)
                return false;

            var group = CampWarAuctionLotConfigCategory.Instance.GetByLimitType(config.LimitType);
            var count = 0;
            foreach (var lotId in group)
            {
                if (self.Data.AuctionLots.Lots.TryGetValue(lotId, out var lot) && lot.Bidder == guid)
                {
                    if (++count >= config.LimitCount)
                        return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Turning a watch on creates the player's auction record if needed. Turning it off only
		/// touches an existing record, so clearing never creates one.
		/// </summary>
		[ServerCommand(GameCommand.G2AS_AREA_CAMPWAR_SET_AUCTION_WATCH)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_SET_AUCTION_WATCH(DData args)
		{
            await ETTask.CompletedTask;
            var state = self.Timer?.State ?? 0;
            if (!CampWarState.CanSetAuctionWatch(state))
                return ResponseUtil.CommonError("CampWar_AuctionNotOpen");

            var lotId = args.QueryInt("lot");
            var lot = self.Data.AuctionLots.GetLot(lotId);
            if (lot == null || !CanViewAuctionLot(lot, GetMember(args), state))
                return ResponseUtil.CommonError("CampWar_AuctionLotInvalid");

            var guid = args.QueryLong("me").UID();
            var watch = args.QueryBoolean("watch");
            var player = self.Data.AuctionPlayers.GetPlayer(guid);
            if (watch)
                player = self.Data.AuctionPlayers.GetOrNewPlayer(guid);
            player?.SetWatch(lot.Id, watch);
            return DData.Empty;
		}
    }
}
