namespace ETModel
{
    public partial class Player
    {
        public UnitEns Castle => this.Role.Castle;

        public SpecialUnitContainer SpecialUnit => this.Role.SpecialUnit;

        public ShopContainer Shops => this.Role.Shops;

        public AppellationContainer Appellation => this.Role.Appellation;

        public FishContainer Fishs => this.Role.Fishs;

        /// <summary>
        /// The experience the castle needs for the next level (PlayerExtension.RefreshNextExp).
        /// </summary>
        public int NextExp { get; set; }
    }
}
