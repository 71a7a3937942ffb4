namespace ETModel
{
    /// <summary>
    /// 军团互助: the members' calls for help by guid, under the legion's aid key.
    /// </summary>
    public class LegionAids : ILegionContainer
    {
        public override string DataKey { get { return RedisConst.KEY_LEGION_AIDS; } }

        public LegionAids(DDomain domain, DData db, bool isDirty = true, bool fromDomain = true) : base(domain, db, isDirty, fromDomain)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new LegionAid(this, index, entityDB, true);
        }
    }
}
