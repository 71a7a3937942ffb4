namespace ETModel
{
    /// <summary>
    /// 悬赏任务: a role's bounty tasks, each under the UID of its IID (RewardBoardEns).
    /// </summary>
    public class RewardBoardContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_REWARDBOARD;

        public RewardBoardContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new RewardBoardEns(this, index, entityDB);
        }

        public RewardBoardEns Get(long iid)
        {
            return this.Query<RewardBoardEns>(RadixHelper.UID(iid));
        }
    }
}
