using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A battle waiting in the battle server's queue: its request, its battle type, its priority
    /// (recomputed when the type's priority changes), its arrival number and when it came in (ms).
    /// </summary>
    public class BattleServerTask
    {
        public readonly DData Data;
        public readonly int BattleType;
        public int Priority;
        public readonly long No;
        public readonly long EnqueueTime;

        public BattleServerTask(DData data, int battleType, int priority, long no)
        {
            Data = data;
            BattleType = battleType;
            Priority = priority;
            No = no;
            EnqueueTime = DateMgr.Game.GetMillisecond();
        }
    }
}
