namespace ETModel
{
    public partial class Player
    {
        public UnitEns Castle => this.Role.Castle;

        public SpecialUnitContainer SpecialUnit => this.Role.SpecialUnit;

        public ShopContainer Shops => this.Role.Shops;

        public AppellationContainer Appellation => this.Role.Appellation;

        public FishContainer Fishs => this.Role.Fishs;

        public DiamondAdventure DiamondAdventure => this.Role.DiamondAdventure;

        public CollectionContainer Collections => this.Role.Collections;

        public HolyItemContainer HolyItems => this.Role.HolyItems;

        public CastlePeakInfo CastlePeakInfo => this.Role.CastlePeakInfo;

        public int Icon => this.Role.Icon;

        public int Frame => this.Role.Frame;

        public int Title => this.Role.Title;

        /// <summary>
        /// The experience the castle needs for the next level (PlayerExtension.RefreshNextExp).
        /// </summary>
        public int NextExp { get; set; }
    }
}
