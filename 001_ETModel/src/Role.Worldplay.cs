namespace ETModel
{
    /// <summary>
    /// The role's objects of the world's plays (worldplay part).
    /// </summary>
    public partial class Role
    {
        public DestinyArenaCupInfo DestinyArenaCupInfo { get; private set; }

        partial void ImportWorldplay(DData data);

        partial void ImportWorldplay(DData data)
        {
            this.DestinyArenaCupInfo = this.AddDObject(new DestinyArenaCupInfo(this, data));
        }
    }
}
