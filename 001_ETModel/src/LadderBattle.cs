namespace ETModel
{
    /// <summary>
    /// 竞技场战斗: one ladder battle from BeginBattle to its settlement, by the actor ids of both
    /// sides; Vary is 1 when it cost a challenge ticket, Record the battle log it was settled with.
    /// </summary>
    public class LadderBattle
    {
        public long ID { get; set; }
        public long Attacker { get; set; }
        public long Defender { get; set; }
        public long BeginTime { get; set; }
        public long FinishTime { get; set; }
        public long Winner { get; set; }
        public bool IsRobot { get; set; }
        public int BalanceScore { get; set; }
        public int Vary { get; set; }
        public DData Record { get; set; }

        /// <summary>
        /// Decided once a winner is set.
        /// </summary>
        public bool IsFinish => this.Winner != 0;
    }
}
