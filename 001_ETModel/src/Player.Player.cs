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
        /// The channel the player's account came in through (SerProfileInfo.Channel).
        /// </summary>
        public GameChannel ChannelType => (GameChannel)this.Role.SerProfile.Channel;

        /// <summary>
        /// The day of the role since its creation: 1 on the day it was created.
        /// </summary>
        public int CreateDay => (DateMgr.Game.GetDayStartTime() - this.Role.CreateDayStartTime) / DateMgr.DayS + 1;

        /// <summary>
        /// The experience the castle needs for the next level (PlayerExtension.RefreshNextExp).
        /// </summary>
        public int NextExp { get; set; }
    }
}
