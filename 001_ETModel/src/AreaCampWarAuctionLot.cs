/*
 * Represents one camp-war auction lot keyed by a numeric id. Its owning faction, status, current
 * top bid (bidder, price, time, name) and the full set of bids are stored under short keys. Bids
 * are kept as two parallel lists, one of player guids and one of prices, so the entry at a given
 * position in one list belongs to the entry at the same position in the other. UpsertBidder and
 * TryGetBidPrice keep and rely on that alignment. An in-memory Version counter can be bumped with
 * TouchVersion.
 */
using System;
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarAuctionLot : AGameplayEntity {

        public int Id { get; }
        /// <summary>
        /// Lives on the object itself rather than under a stored key, starts at 1 and only changes
        /// through TouchVersion.
        /// </summary>
        public int Version { get; private set; } = 1;
        public int FactionId {
            get => GetInt(Key.FactionId);
            set => SetInt(Key.FactionId, value);
        }
        public int Status {
            get => GetInt(Key.Status);
            set => SetInt(Key.Status, value);
        }
        /// <summary>
        /// Another name for Status; reading it returns the same stored value.
        /// </summary>
        public int AuctionType => Status;
        public string Bidder {
            get => GetString(Key.Bidder);
            set => SetString(Key.Bidder, value);
        }
        public int BidPrice {
            get => GetInt(Key.BidPrice);
            set => SetInt(Key.BidPrice, value);
        }
        public long BidTime {
            get => GetLong(Key.BidTime);
            set => SetLong(Key.BidTime, value);
        }
        /// <summary>
        /// Aligned position by position with BidderPrices; both are only replaced through
        /// UpsertBidder.
        /// </summary>
        public List<string> BidderGuids {
            get => GetStringList(Key.BidderGuids);
            private set => Set(Key.BidderGuids, value);
        }
        public List<int> BidderPrices {
            get => GetIntList(Key.BidderPrices);
            private set => Set(Key.BidderPrices, value);
        }
        public string BidderName {
            get => GetString(Key.BidderName);
            set => SetString(Key.BidderName, value);
        }

        /// <summary>
        /// The container index is the lot id as text; int.Parse throws if it is not a valid
        /// integer.
        /// </summary>
        public AreaCampWarAuctionLot(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) {
            Id = int.Parse(index);
        }

        /// <summary>
        /// Records a player's latest bid. Null or empty guids and prices of zero or less are
        /// rejected before anything changes.
        /// </summary>
        public void UpsertBidder(string guid, int price) {
            if (string.IsNullOrEmpty(guid)) {
                throw new ArgumentException("拍卖竞价玩家 GUID 不能为空", nameof(guid));
            }
            if (price <= 0) {
                throw new ArgumentOutOfRangeException(nameof(price), "拍卖有效出价必须为正数");
            }

            List<string> guids = BidderGuids ?? new List<string>();
            List<int> prices = BidderPrices ?? new List<int>();
            // An existing entry is removed from both lists at the same position, so the player
            // appears at most once and the lists stay aligned. Example: guids [a, b] with prices
            // [10, 20] followed by a bid of 30 from a gives [b, a] and [20, 30], so list order is
            // the order of each player's latest bid.
            int oldPriceIndex = guids.IndexOf(guid);
            if (oldPriceIndex >= 0) {
                guids.RemoveAt(oldPriceIndex);
                prices.RemoveAt(oldPriceIndex);
            }
            guids.Add(guid);
            prices.Add(price);
            // Both lists are written back so that lists newly created above are stored as well.
            BidderGuids = guids;
            BidderPrices = prices;
        }

        /// <summary>
        /// Yields 0 and false when no bids exist or the guid has none. Otherwise it reads the price
        /// at the guid's position, which depends on BidderPrices staying aligned with BidderGuids.
        /// </summary>
        public bool TryGetBidPrice(string guid, out int price) {
            price = 0;
            List<string> guids = BidderGuids;
            if (guids == null) {
                return false;
            }
            int index = guids.IndexOf(guid);
            if (index < 0) {
                return false;
            }
            price = BidderPrices[index];
            return true;
        }

        public void TouchVersion() {
            // Wraps back to 1 instead of overflowing at int.MaxValue, and the Math.Max keeps the
            // result at least 1. Example: 5 becomes 6, and int.MaxValue becomes 1.
            Version = Version >= int.MaxValue ? 1 : Math.Max(1, Version + 1);
        }

        /// <summary>
        /// Persisted field keys; changing one means values already stored under the old key are no
        /// longer read.
        /// </summary>
        private static class Key {
            public const string FactionId = "p1";
            public const string Status = "p2";
            public const string Bidder = "p3";
            public const string BidPrice = "p4";
            public const string BidTime = "p5";
            public const string BidderGuids = "p6";
            public const string BidderPrices = "p7";
            public const string BidderName = "p8";
        }
    }
}
