namespace ETModel
{
    /// <summary>
    /// A role's hook (idle) battles, one per battle type, each kept under its type's number. The
    /// key it is saved under in the role's data is a guess: nothing in the code names it.
    /// </summary>
    public class HookBattleContainer : IRoleContainer
    {
        public override string DataKey => "hookBattles";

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
    }
}
