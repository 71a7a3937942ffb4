/*
 * Exposes the day length in seconds, taken from DateMgr.DayS.
 */
namespace ETModel
{
    public static class DateTimeExtend
    {
        public const int SecondsPerDay = DateMgr.DayS;
    }
}
