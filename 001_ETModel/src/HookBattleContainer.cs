namespace ETModel
{
    /// <summary>
    /// A role's hook (idle) battles, one per battle type, each kept under its type's number.
    /// </summary>
    public class HookBattleContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_HOOKBATTLE;

        public HookBattleContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return HookBattleEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// The hook battle of that type, or null.
        /// </summary>
        public HookBattleEns Get(int battleType)
        {
            return this.Query<HookBattleEns>(battleType.ToString());
        }

        /// <summary>
        /// By its index (its type's number as a string, as HookBattleEns.Index keeps it).
        /// </summary>
        public new HookBattleEns Get(string index)
        {
            return this.Query<HookBattleEns>(index);
        }
    }
}
