/*
 * Tracks one player's camp-war auction state, keyed by the player guid. The state is a refund
 * balance waiting to be claimed and a list of watched lot ids. AddRefund and ClaimRefund both
 * change the balance and bump an in-memory RefundVersion, so a caller can tell that the balance
 * changed even when the amount ends up the same. SetWatch keeps each lot id in the watch list at
 * most once.
 */
using System;
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarAuctionPlayer : AGameplayEntity {

        public string Guid { get; }
        /// <summary>
        /// Not stored under a key; it starts at 0 for each loaded object and checked arithmetic
        /// throws on overflow.
        /// </summary>
        public int RefundVersion { get; private set; }
        public long RefundAmount {
            get => GetLong(Key.RefundAmount);
            set => SetLong(Key.RefundAmount, value);
        }
        public List<int> WatchedLotIds {
            get => GetIntList(Key.WatchedLotIds);
            set => Set(Key.WatchedLotIds, value);
        }

        public AreaCampWarAuctionPlayer(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) {
            Guid = index;
        }

        /// <summary>
        /// Removing first stops duplicates, and re-watching moves the id to the end. Passing false
        /// only removes the id.
        /// </summary>
        public void SetWatch(int lotId, bool watch) {
            List<int> watchedLotIds = WatchedLotIds ?? new List<int>();
            watchedLotIds.Remove(lotId);
            if (watch) {
                watchedLotIds.Add(lotId);
            }
            WatchedLotIds = watchedLotIds;
        }

        /// <summary>
        /// Only positive amounts are accepted. The checked sum throws OverflowException rather than
        /// wrapping.
        /// </summary>
        public void AddRefund(long amount) {
            if (amount <= 0L) {
                throw new ArgumentOutOfRangeException(nameof(amount));
            }
            RefundAmount = checked(RefundAmount + amount);
            RefundVersion = checked(RefundVersion + 1);
        }

        /// <summary>
        /// Returns the whole balance and zeroes it. The version still rises when the balance was
        /// already 0. Example: 150 pending returns 150 and leaves 0.
        /// </summary>
        public long ClaimRefund() {
            long amount = RefundAmount;
            RefundAmount = 0L;
            RefundVersion = checked(RefundVersion + 1);
            return amount;
        }

        private static class Key {
            public const string RefundAmount = "p1";
            public const string WatchedLotIds = "p2";
        }
    }
}
