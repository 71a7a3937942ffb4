using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The emblem operation log: one event line per emblem got, composed or decomposed.
    /// </summary>
    public static class Log_Emblem
    {
        public static void Track(Role role, int classId, int level, long amount, int type, string from)
        {
            Log.Event("emblem", $"{role?.Guid} type {type} {classId} lv {level} x{amount} from {from}");
        }
    }
}
