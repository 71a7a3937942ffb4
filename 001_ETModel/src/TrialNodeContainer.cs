namespace ETModel
{
    /// <summary>
    /// A role's trial nodes, each under the UID of its IID (TrialNodeEns.GetIID: storey and node),
    /// made as the kind their Type (Te) names.
    /// </summary>
    public class TrialNodeContainer : IRoleContainer
    {
        // The node kinds by Type: guessed, no file names their numbers (10, the storey's start
        // node that CMD_TRIAL_STOREY_REWARD opens, is a plain node).
        private const int BattleType = 1;
        private const int PubType = 2;
        private const int ShopType = 3;

        public override string DataKey => RedisConst.KEY_USER_TRIAL_NODE;

        public TrialNodeContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            switch (entityDB?.QueryInt("Te", 0) ?? 0)
            {
                case BattleType:
                    return TrialBattleNodeEns.Create(this, index, entityDB, isDirty);
                case PubType:
                    return TrialPubNodeEns.Create(this, index, entityDB, isDirty);
                case ShopType:
                    return TrialShopNodeEns.Create(this, index, entityDB, isDirty);
                default:
                    return new TrialNodeEns(this, index, entityDB, isDirty);
            }
        }

        /// <summary>
        /// The pub node whose partner is that unit (by its IID), or null.
        /// </summary>
        public TrialPubNodeEns GetPubNodeEns(long unitIId)
        {
            foreach (DEntity entity in this.Values)
            {
                if (entity is TrialPubNodeEns pub && pub.UnitIId == unitIId)
                {
                    return pub;
                }
            }

            return null;
        }
    }
}
