namespace ETModel
{
    /// <summary>
    /// A member of a legion under the role's guid; its data is the member profile the legion
    /// builds on join (the figure fields and "dist").
    /// </summary>
    public class LegionMember : ILegionEntity
    {
        public LegionMember(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        /// <summary>
        /// The member's home server.
        /// </summary>
        public int Dist => GetInt("dist");
    }
}
