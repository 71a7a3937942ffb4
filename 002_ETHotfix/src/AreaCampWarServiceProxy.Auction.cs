/*
 * Answers two camp-war auction queries from the shared auction state in this.self.Data: a page of
 * visible lots with the caller's own bids and refund data, and a history of settled lots for
 * personal, faction or world scope. Both first check the timer state with
 * CampWarState.CanQueryAuction, and a missing timer counts as state 0. The history query collects
 * winner figures during one pass over the lots, resolves them in a single batch, then sorts the
 * records newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public partial class AreaCampWarServiceProxy : AreaPlayServiceProxy, IAreaThemeController
    {
        public async ETTask<DData> OnGetAuctionInfo(DData args)
        {
            await ETTask.CompletedTask;
            int worldState = this.self.Timer?.State ?? 0;
            if (!CampWarState.CanQueryAuction(worldState))
            {
                return ResponseUtil.CommonError("CampWar_AuctionNotOpen");
            }

            string uid = args.QueryLong("me").UID();
            AreaCampWarMember member = this.self.Data.Members.GetMember(uid);
            AreaCampWarAuctionPlayer playerData = this.self.Data.AuctionPlayers.GetPlayer(uid);
            List<CampWarAuctionLotData> lots =
                new List<CampWarAuctionLotData>(this.self.Data.AuctionLots.Count);
            // Stays null until the caller has bid on a visible lot, so a caller with no bids gets
            // a null BidLotIds, not an empty list.
            List<int> bidLotIds = null;
            int factionRank = 0;
            foreach (object obj in this.self.Data.AuctionLots.Values)
            {
                AreaCampWarAuctionLot lot = (AreaCampWarAuctionLot) obj;
                if (!CanViewAuctionLot(lot, member, worldState))
                {
                    continue;
                }

                var lotConfig = (CampWarAuctionLotConfigCategory.Instance.Get(lot.Id) as CampWarAuctionLotConfig);
                CampWarAuctionLotData lotData = BuildAuctionLotData(lot, lotConfig);
                lots.Add(lotData);
                if (lot.TryGetBidPrice(uid, out int _))
                {
                    (bidLotIds ??= new List<int>()).Add(lot.Id);
                }

                // Takes the config rank of the first visible lot in the caller's faction; with no
                // member record or no such lot it stays 0.
                if (factionRank == 0 && member != null && lot.FactionId == member.FactionId)
                {
                    factionRank = lotConfig.Rank;
                }
            }

            // WorldAuctionReady is true from timer state 12 upward; a missing member or player
            // record gives zero ids and amounts and null watched lots.
            CampWarAuctionPageData res = new()
            {
                WorldAuctionReady = worldState >= 12,
                FactionId = member?.FactionId ?? 0,
                FactionRank = factionRank,
                Lots = lots,
                Self = new CampWarAuctionSelfData()
                {
                    RefundAmount = playerData?.RefundAmount ?? 0,
                    RefundVersion = playerData?.RefundVersion ?? 0,
                    WatchedLotIds = playerData?.WatchedLotIds,
                    BidLotIds = bidLotIds,
                },
            };

            return new DData("auction", res);
        }

        public async ETTask<DData> OnGetAuctionRecord(DData args)
        {
            int worldState = this.self.Timer?.State ?? 0;
            if (!CampWarState.CanQueryAuction(worldState))
            {
                return ResponseUtil.CommonError("CampWar_AuctionNotOpen");
            }

            var scope = (CampWarAuctionRecordScope) args.QueryInt("scope", 0);
            bool isPersonal = scope == CampWarAuctionRecordScope.Personal;
            bool isFaction = scope == CampWarAuctionRecordScope.Faction;
            bool isWorld = scope == CampWarAuctionRecordScope.World;
            // A scope outside the three known values is rejected before any lot is read.
            if (!isPersonal && !isFaction && !isWorld)
            {
                return ResponseUtil.CommonError("");
            }

            int factionId = 0;
            if (isFaction)
            {
                var member = GetMember(args);
                if (member == null)
                {
                    return ResponseUtil.CommonError("CampWar_AuctionFactionDenied");
                }

                factionId = member.FactionId;
            }

            // World scope waits for state 14 and the other scopes wait for state 11; before that
            // the reply echoes the scope with an empty list, e.g. world scope at state 12 returns
            // nothing.
            int settledState = isWorld ? 14 : 11;
            if (worldState < settledState)
            {
                return new DData("scope", (int) scope,
                    "list", Array.Empty<CampWarAuctionRecordData>());
            }

            string playerUid = isPersonal
                ? args.QueryLong("me").UID()
                : null;
            int count = this.self.Data.AuctionLots.Count;
            List<CampWarAuctionRecordData> list = new(count);
            List<RoleFigureInfo> figures = new(count);
            // Keyed by bidder uid so each distinct winner gets one RoleFigureInfo, which all of
            // that winner's records share and which is resolved only once.
            Dictionary<string, RoleFigureInfo> figureMap = new(count);
            foreach (object obj in this.self.Data.AuctionLots.Values)
            {
                var lot = (AreaCampWarAuctionLot) obj;
                // Faction scope counts every lot as settled from state 11, while the other scopes
                // ask IsAuctionLotSettled lot by lot.
                bool settled = isFaction
                    ? worldState >= 11
                    : IsAuctionLotSettled(lot, worldState);
                if (!settled)
                {
                    continue;
                }

                bool hasBidder = !string.IsNullOrEmpty(lot.Bidder);
                // In faction scope a lot with Status 2 or no bidder has no result, so its
                // FinalPrice is 0 and its Winner is an empty figure.
                bool ownerEmpty = isFaction && (lot.Status == 2 || !hasBidder);
                int selfBidPrice = 0;
                // Personal scope keeps lots that have a winner and a bid from the caller, faction
                // scope keeps lots of the caller's faction, and world scope keeps AuctionType 2
                // lots that have a winner.
                if (isPersonal)
                {
                    if (!hasBidder)
                    {
                        continue;
                    }

                    if (!lot.TryGetBidPrice(playerUid, out selfBidPrice))
                    {
                        continue;
                    }
                }
                else if (isFaction)
                {
                    if (lot.FactionId != factionId)
                    {
                        continue;
                    }
                }
                else if (lot.AuctionType != 2 || !hasBidder)
                {
                    continue;
                }

                int auctionType = isFaction ? 1 : lot.AuctionType;
                // Faction records always report type 1; type 1 takes its time from state 11 and
                // any other type from state 14.
                long time = this.self.Timer.GetStateTime(auctionType == 1 ? 11 : 14);
                bool hasResult = hasBidder && !ownerEmpty;
                var lotConfig = CampWarAuctionLotConfigCategory.Instance.Get(lot.Id);
                RoleFigureInfo winner = new RoleFigureInfo();
                // Skipped when there is no result, which leaves the empty figure; a bidder seen on
                // an earlier lot reuses the mapped figure.
                if (hasResult && !figureMap.TryGetValue(lot.Bidder, out winner))
                {
                    winner = RoleFigureInfo.Create(lot.Bidder);
                    figureMap.Add(lot.Bidder, winner);
                    figures.Add(winner);
                }

                // Result is 1 when the caller won, 2 when another bidder won, and 0 outside
                // personal scope.
                list.Add(new CampWarAuctionRecordData()
                {
                    Time = time,
                    AuctionType = auctionType,
                    Result = isPersonal ? (lot.Bidder == playerUid ? 1 : 2) : 0,
                    LotId = lot.Id,
                    FactionId = lot.FactionId,
                    SourceRank = lotConfig.Rank,
                    ItemId = lotConfig.ItemId,
                    ItemNum = lotConfig.ItemNum,
                    SelfBidPrice = selfBidPrice,
                    FinalPrice = hasResult ? lot.BidPrice : 0,
                    Winner = winner,
                });
            }

            if (figures.Count > 0)
            {
                // A failed lookup is only logged as a warning, so the records still go out with
                // the figures as created.
                try
                {
                    await Api.Figure.ResolveLatestAsync(figures);
                }
                catch (Exception exception)
                {
                    Log.Warning(
                        $"余烬纷争拍卖记录外观补齐失败，service:{this.Id}，version:{this.self.Data.Profile.Version}\n{exception}");
                }
            }
            list.Sort((CampWarAuctionRecordData left, CampWarAuctionRecordData right) =>
                right.Time.CompareTo(left.Time));
            return new DData("scope", (int) scope, "list", list);
        }
    }
}
