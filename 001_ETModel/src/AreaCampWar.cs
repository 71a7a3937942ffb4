/*
 * Holds the per-area camp-war state as one profile object plus seven containers: factions, cities,
 * members, faction news, faction orders, auction lots and auction players. Import builds each part
 * from the same loaded data and then calls RefreshCache. RefreshCache asks each container to
 * rebuild its in-memory lookups from its stored entities. It also lifts the profile's news and
 * order id counters so they are no less than the highest id found in storage. The auction-lot
 * container writes WorldAuctionLotCount back onto this object whenever it refreshes or clears.
 */
namespace ETModel {
    public class AreaCampWar : AreaGameplayDomain {

        /// <summary>
        /// Shared profile record; RefreshCache reads and raises its LastFactionNewsId and
        /// LastFactionOrderId counters.
        /// </summary>
        public AreaCampWarProfile Profile;

        public AreaCampWarFactionContainer Factions;
        public AreaCampWarCityContainer Cities;
        public AreaCampWarMemberContainer Members;
        public AreaCampWarFactionNewsContainer FactionNews;
        public AreaCampWarFactionOrderContainer FactionOrders;
        public AreaCampWarAuctionLotContainer AuctionLots;
        public AreaCampWarAuctionPlayerContainer AuctionPlayers;

        /// <summary>
        /// Number of auction lots whose Status equals 2. It is recomputed by
        /// AreaCampWarAuctionLotContainer.RefreshLots and reset to 0 by that container's Clear, so
        /// it reflects the last refresh rather than live edits.
        /// </summary>
        public int WorldAuctionLotCount;

        /// <summary>
        /// Every save key of the parts below, so the domain covers all eight stored sections.
        /// </summary>
        protected override string[] DataKeys { get; } = SaveKey.All;

        /// <summary>
        /// False both before Import has run (Members still null) and when the member container
        /// holds no entries.
        /// </summary>
        public bool IsActive => Members != null && !Members.IsEmpty;

        public AreaCampWar() : base(nameof(AreaCampWar)) {
        }

        /// <summary>
        /// Each part is registered with the domain before RefreshCache runs, because RefreshCache
        /// dereferences every container and Profile and would throw on a null.
        /// </summary>
        protected override void Import(DData data) {
            Profile = AddDObject(new AreaCampWarProfile(this, data));
            Factions = AddDContainer(new AreaCampWarFactionContainer(this, data));
            Cities = AddDContainer(new AreaCampWarCityContainer(this, data));
            Members = AddDContainer(new AreaCampWarMemberContainer(this, data));
            FactionNews = AddDContainer(new AreaCampWarFactionNewsContainer(this, data));
            FactionOrders = AddDContainer(new AreaCampWarFactionOrderContainer(this, data));
            AuctionLots = AddDContainer(new AreaCampWarAuctionLotContainer(this, data));
            AuctionPlayers = AddDContainer(new AreaCampWarAuctionPlayerContainer(this, data));

            RefreshCache();
        }

        /// <summary>
        /// Can be called again after bulk changes to rebuild every cache; it does not reload data.
        /// </summary>
        public void RefreshCache() {
            Factions.RefreshFactions();
            Cities.RefreshCities();
            Members.RefreshMembers();
            AuctionLots.RefreshLots();
            AuctionPlayers.RefreshPlayers();
            // The counter is only ever raised here, never lowered. Example: a profile value of 10
            // with a highest stored news id of 14 becomes 14, while a profile value of 20 stays
            // 20.
            int maxFactionNewsId = FactionNews.RefreshNews();
            if (Profile.LastFactionNewsId < maxFactionNewsId) {
                Profile.LastFactionNewsId = maxFactionNewsId;
            }
            int maxFactionOrderId = FactionOrders.RefreshOrders();
            if (Profile.LastFactionOrderId < maxFactionOrderId) {
                Profile.LastFactionOrderId = maxFactionOrderId;
            }
        }

        /// <summary>
        /// Short stored keys, one per part; each container's DataKey points at its constant here,
        /// so renaming a value stops the existing stored section from being found.
        /// </summary>
        public class SaveKey {
            public const string Profile = "p1";
            public const string Factions = "p2";
            public const string Cities = "p3";
            public const string Members = "p4";
            public const string FactionNews = "p5";
            public const string FactionOrders = "p6";
            public const string AuctionLots = "p7";
            public const string AuctionPlayers = "p8";

            /// <summary>
            /// Listed in the same order as the parts created in Import.
            /// </summary>
            public static readonly string[] All = {
                    Profile,
                    Factions,
                    Cities,
                    Members,
                    FactionNews,
                    FactionOrders,
                    AuctionLots,
                    AuctionPlayers,
            };
        }
    }
}
