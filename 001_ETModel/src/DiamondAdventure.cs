namespace ETModel
{
    /// <summary>
    /// 钻石大冒险: the role's run: the level passed (Level, the next one to play is Level + 1) and
    /// the one unlocked by the boss (NextLevel), the node it stands on and that node's state, the
    /// diamonds got in the run, whether the run is over, the day it was last reset, and the value
    /// and reward taken of each task type.
    /// </summary>
    public class DiamondAdventure : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_DIAMONDADV;

        public DiamondAdventure(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        // The keys are guessed.
        public int Level
        {
            get { return GetInt("lv", 0); }
            set { SetInt("lv", value); }
        }

        public int NextLevel
        {
            get { return GetInt("nlv", 0); }
            set { SetInt("nlv", value); }
        }

        public int InNode
        {
            get { return GetInt("n", 0); }
            set { SetInt("n", value); }
        }

        /// <summary>
        /// The state of the node (DiamondAdventureState, DiamondAdventureInfo.StateType).
        /// </summary>
        public int State
        {
            get { return GetInt("s", 0); }
            set { SetInt("s", value); }
        }

        public bool IsOver
        {
            get { return GetBoolean("o", false); }
            set { SetBoolean("o", value); }
        }

        public int GetDiamond
        {
            get { return GetInt("d", 0); }
            set { SetInt("d", value); }
        }

        public int RefreshDay
        {
            get { return GetInt("rd", 0); }
            set { SetInt("rd", value); }
        }

        public int GetTaskValue(int taskType)
        {
            return GetInt("t" + taskType, 0);
        }

        public void SetTaskValue(int taskType, int value)
        {
            SetInt("t" + taskType, value);
        }

        public void AddTaskValue(int taskType, int value = 1)
        {
            this.SetTaskValue(taskType, this.GetTaskValue(taskType) + value);
        }

        /// <summary>
        /// The highest reward level taken of the task type.
        /// </summary>
        public int GetTaskRewardValue(int taskType)
        {
            return GetInt("r" + taskType, 0);
        }

        public void SetTaskRewardValue(int taskType, int value)
        {
            SetInt("r" + taskType, value);
        }
    }
}
