namespace ETModel
{
    /// <summary>
    /// A role's pushed gift packs, one per pack type (under the type).
    /// </summary>
    public class GiftPackContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_GIFTPACK;

        public GiftPackContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return GiftPack.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// The pack of the type, null for none.
        /// </summary>
        public GiftPack Get(int type)
        {
            return this.Query<GiftPack>(type.ToString());
        }

        /// <summary>
        /// How many packs are still offered (neither bought nor expired): what the level's limit counts.
        /// </summary>
        public int GetLimitAmount()
        {
            int count = 0;
            foreach (DEntity entity in this.Values)
            {
                if (entity is GiftPack pack && pack.IsValid())
                    count++;
            }
            return count;
        }
    }
}
