/*
 * Owns the auction player records and a guid-to-player dictionary built from them. RefreshPlayers
 * rebuilds that dictionary from the stored entities. GetPlayer checks the dictionary and then
 * queries storage by guid. GetOrNewPlayer creates an empty record when neither finds one and
 * caches it, so repeated calls for the same guid return the same object.
 */
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarAuctionPlayerContainer : AGameplayContainer {

        /// <summary>
        /// Cache over the stored entities. Clear and RefreshPlayers empty it, and GetOrNewPlayer
        /// adds to it.
        /// </summary>
        public readonly Dictionary<string, AreaCampWarAuctionPlayer> Players = new Dictionary<string, AreaCampWarAuctionPlayer>();

        public override string DataKey => AreaCampWar.SaveKey.AuctionPlayers;

        public AreaCampWarAuctionPlayerContainer(DDomain domain, DData db) : base(domain, db) {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB) {
            return new AreaCampWarAuctionPlayer(this, index, entityDB, isDirty);
        }

        public override void Clear() {
            base.Clear();
            Players.Clear();
        }

        public void RefreshPlayers() {
            Players.Clear();
            foreach (AreaCampWarAuctionPlayer player in Values) {
                Players[player.Guid] = player;
            }
        }

        /// <summary>
        /// A null guid makes Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public AreaCampWarAuctionPlayer GetPlayer(string guid) {
            if (Players.TryGetValue(guid, out AreaCampWarAuctionPlayer player)) return player;

            return Query(guid) as AreaCampWarAuctionPlayer;
        }

        public AreaCampWarAuctionPlayer GetOrNewPlayer(string guid) {
            AreaCampWarAuctionPlayer player = GetPlayer(guid);
            if (player != null) return player;

            // The guid itself is the entity index, which the player constructor copies into Guid.
            player = New(guid, new DData()) as AreaCampWarAuctionPlayer;
            Players[guid] = player;
            return player;
        }
    }
}
