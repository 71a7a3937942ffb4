using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Anti-addiction play limits: the day-start times declared holidays or workdays, which
    /// override the weekend rule.
    /// </summary>
    public class AntiAddictionComponent : SingleComponent<AntiAddictionComponent>
    {
        public readonly HashSet<long> HoliDays = new HashSet<long>();
        public readonly HashSet<long> WorkDays = new HashSet<long>();
    }
}
