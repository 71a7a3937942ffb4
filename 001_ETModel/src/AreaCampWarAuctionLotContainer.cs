/*
 * Owns the stored auction lots and keeps a dictionary from lot id to lot alongside them.
 * RefreshLots rebuilds that dictionary from the stored entities and recounts lots with Status 2
 * into the owning AreaCampWar's WorldAuctionLotCount. GetLot reads the dictionary first and falls
 * back to a query by the id's text. NewLot creates an empty lot and caches it immediately. The
 * container assumes its domain is an AreaCampWar; the casts throw otherwise.
 */
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarAuctionLotContainer : AGameplayContainer {

        public readonly Dictionary<int, AreaCampWarAuctionLot> Lots = new Dictionary<int, AreaCampWarAuctionLot>();

        public override string DataKey => AreaCampWar.SaveKey.AuctionLots;

        public AreaCampWarAuctionLotContainer(DDomain domain, DData db) : base(domain, db) {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB) {
            return new AreaCampWarAuctionLot(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Resets the stored entities, the id cache and the owner's world lot count together so
        /// they cannot disagree.
        /// </summary>
        public override void Clear() {
            base.Clear();
            Lots.Clear();

            AreaCampWar owner = (AreaCampWar)Domain;
            owner.WorldAuctionLotCount = 0;
        }

        public void RefreshLots() {
            AreaCampWar owner = (AreaCampWar)Domain;
            int worldCount = 0;
            // The cache is emptied first so lots no longer stored do not linger.
            Lots.Clear();

            foreach (AreaCampWarAuctionLot lot in Values) {
                Lots[lot.Id] = lot;
                if (lot.Status == 2) {
                    worldCount++;
                }
            }

            owner.WorldAuctionLotCount = worldCount;
        }

        public AreaCampWarAuctionLot GetLot(int id) {
            if (Lots.TryGetValue(id, out AreaCampWarAuctionLot lot)) return lot;

            // Covers lots not yet in the cache; the as-cast turns a non-lot result into null.
            return Query(id.ToString()) as AreaCampWarAuctionLot;
        }

        /// <summary>
        /// Starts from empty data. Any cached lot with the same id is replaced, and
        /// WorldAuctionLotCount is not updated until the next RefreshLots.
        /// </summary>
        public AreaCampWarAuctionLot NewLot(int id) {
            var result = New(id.ToString(), new DData()) as AreaCampWarAuctionLot;
            Lots[id] = result;
            return result;
        }
    }
}
