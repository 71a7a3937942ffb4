/*
 * Adds the player part of the role: special units, shops, appellations, fish, diamond adventure,
 * zone cup, hero comments and tasks, plus the start of the role's creation day. ImportPlayer
 * builds all of these from the role's data. Castle is a public settable property and is not built
 * here.
 */
namespace ETModel
{
    public partial class Role
    {
        /// <summary>
        /// The castle: the unit of id 90001 in UnitContainer, set when it comes in.
        /// </summary>
        public UnitEns Castle { get; set; }

        public SpecialUnitContainer SpecialUnit { get; private set; }

        public ShopContainer Shops { get; private set; }

        public AppellationContainer Appellation { get; private set; }

        public FishContainer Fishs { get; private set; }

        public DiamondAdventure DiamondAdventure { get; private set; }

        public ZoneCupRoleInfo ZoneCup { get; private set; }

        public HeroCommentContainer HeroComments { get; private set; }

        public TaskInfo Task { get; private set; }

        /// <summary>
        /// The start of the day the role was created on.
        /// </summary>
        public int CreateDayStartTime => DateMgr.Game.GetDayStartTime(this.CreateTime);

        /// <summary>
        /// Role.Import runs this after its own objects, including Figure and UnitContainer, are
        /// assigned, and before ImportCore. It is the first of the partial parts to run.
        /// </summary>
        partial void ImportPlayer(DData data)
        {
            // Containers go through AddDContainer and single objects through AddDObject. Both
            // return the object, which the private-set property then holds.
            this.SpecialUnit = this.AddDContainer(new SpecialUnitContainer(this, data));
            this.Shops = this.AddDContainer(new ShopContainer(this, data));
            this.Appellation = this.AddDContainer(new AppellationContainer(this, data));
            this.Fishs = this.AddDContainer(new FishContainer(this, data));
            this.DiamondAdventure = this.AddDObject(new DiamondAdventure(this, data));
            this.ZoneCup = this.AddDObject(new ZoneCupRoleInfo(this, data));
            this.HeroComments = this.AddDContainer(new HeroCommentContainer(this, data));
            this.Task = this.AddDObject(new TaskInfo(this, data));
        }
    }
}
