namespace ETModel
{
    /// <summary>
    /// The role's objects of the world data types (wdata part).
    /// </summary>
    public partial class Role
    {
        public CastleTrainCampInfo CastleTrainCampInfo { get; private set; }

        public GodFallInfo GodFallInfo { get; private set; }

        partial void ImportWdata(DData data);

        partial void ImportWdata(DData data)
        {
            this.CastleTrainCampInfo = this.AddDObject(new CastleTrainCampInfo(this, data));
            this.GodFallInfo = this.AddDObject(new GodFallInfo(this, data));
        }
    }
}
