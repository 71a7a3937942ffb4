namespace ETModel
{
    /// <summary>
    /// 主线任务: how far the role has taken each main task chain (by its main type), one level a chain.
    /// </summary>
    public class TaskInfo : IRoleObject
    {
        /// <summary>
        /// The levels taken, 16 bits a main type (the key and width are guessed).
        /// </summary>
        public static readonly FragmentValue s_TaskLevel = new FragmentValue("0a", 16);

        public override string DataKey => RedisConst.KEY_USER_TASK;

        public TaskInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        /// <summary>
        /// The chain's rewards taken: the index of the next task of the chain.
        /// </summary>
        public int GetTaskLevel(int mainType)
        {
            return s_TaskLevel.Get(this, mainType);
        }

        public void SetTaskLevel(int mainType, int level)
        {
            s_TaskLevel.Set(this, mainType, level);
        }
    }
}
