namespace ETModel
{
    /// <summary>
    /// 玩家: a loaded role, kept by PlayerComponent under its ActorId (the Id, the guid's number).
    /// </summary>
    public class Player : Entity
    {
        public string Guid { get; set; }

        public long ActorId => this.Id;

        public Role Role { get; set; }

        public AbyssInfo AbyssInfo => this.Role.AbyssInfo;

        public HomeGuardInfo HomeGuardInfo => this.Role.HomeGuardInfo;

        public JobTrialInfo JobTrialInfo => this.Role.JobTrialInfo;

        public LadderInfo LadderInfo => this.Role.LadderInfo;

        public MazeInfo MazeInfo => this.Role.MazeInfo;

        public bool Initialized { get; set; }

        /// <summary>
        /// When the last heartbeat came, in seconds (DateMgr.Game.Now).
        /// </summary>
        public int LastHeartBeatTime { get; set; }
    }
}
