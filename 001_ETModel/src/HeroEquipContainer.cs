/*
 * Keeps a role's hero equipment pieces as child entities, built by HeroEquipEns.Create, and finds
 * one by IID.
 */
namespace ETModel
{
    /// <summary>
    /// A role's hero equipment, each piece under its IID.
    /// </summary>
    public class HeroEquipContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_HEROEQUIP;

        public HeroEquipContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return HeroEquipEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Looks the piece up under RadixHelper.UID of the IID and gives null when none is there.
        /// </summary>
        public HeroEquipEns Get(long iid)
        {
            return this.Query<HeroEquipEns>(RadixHelper.UID(iid));
        }
    }
}
