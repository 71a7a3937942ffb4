namespace ETModel
{
    /// <summary>
    /// A legion's profile, set on creation from the fields "ct", "leader", "name", "dist" and
    /// "icon".
    /// </summary>
    public class LegionProfile : ILegionObject
    {
        public override string DataKey => "p";	// guessed

        public LegionProfile(DDomain domain, DData db) : base(domain, db)
        {
        }

        public string Name => GetString("name");
    }
}
