namespace ETModel
{
    /// <summary>
    /// The roles applying to join a guild, each under its guid with the profile it sent (if any)
    /// and the time it applied; stored under data key RedisConst.KEY_LEGION_APPLICANTS, which the legion is loaded by.
    /// </summary>
    public class LegionApplicants : ILegionContainer
    {
        public override string DataKey { get { return RedisConst.KEY_LEGION_APPLICANTS; } }

        public LegionApplicants(DDomain domain, DData db, bool isDirty = true, bool fromDomain = true) : base(domain, db, isDirty, fromDomain)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new DEntity(this, index, entityDB, true);
        }
    }
}
