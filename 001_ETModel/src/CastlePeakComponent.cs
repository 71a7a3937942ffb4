namespace ETModel
{
    /// <summary>
    /// 巅峰/神域 (castle peak) of this game server: its handlers' component; the god region's schedule
    /// (GodTimer) decides which zone serves its god region now.
    /// </summary>
    public class CastlePeakComponent : SingleComponent<CastlePeakComponent>
    {
        /// <summary>
        /// 神域流程调度: null until the god region is scheduled.
        /// </summary>
        public ChainTimer GodTimer;

        /// <summary>
        /// The castle peak's data (its profile and members by region and score).
        /// </summary>
        public CastlePeak Data;
    }
}
