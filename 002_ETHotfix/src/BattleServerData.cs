using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The battle server's counts for one battle type: battles queued, finished and how long they
    /// ran, for the current hour and for the day. RefreshHour gives the ended hour's line and
    /// starts a new hour; Print gives the day's line and starts a new day. A type with nothing
    /// in the period gives an empty line.
    /// </summary>
    public class BattleServerData
    {
        private readonly BattleType m_Type;
        private int m_Hour;
        private int m_Waiting;
        private int m_HourCount;
        private int m_HourDone;
        private float m_HourTime;
        private float m_HourMaxTime;
        private int m_DayCount;
        private int m_DayDone;
        private float m_DayTime;
        private float m_DayMaxTime;

        public BattleServerData(BattleType type, int hour)
        {
            m_Type = type;
            m_Hour = hour;
        }

        public void Add()
        {
            m_Waiting++;
            m_HourCount++;
            m_DayCount++;
        }

        public void Remove()
        {
            m_Waiting--;
            m_HourDone++;
            m_DayDone++;
        }

        /// <summary>
        /// A finished battle's run time in seconds.
        /// </summary>
        public void RefreshTime(float seconds)
        {
            m_HourTime += seconds;
            m_DayTime += seconds;
            if (seconds > m_HourMaxTime) m_HourMaxTime = seconds;
            if (seconds > m_DayMaxTime) m_DayMaxTime = seconds;
        }

        public string RefreshHour(int hour)
        {
            string line = m_HourCount == 0 && m_HourDone == 0
                ? string.Empty
                : Line($"{m_Hour}时", m_HourCount, m_HourDone, m_HourTime, m_HourMaxTime);
            m_Hour = hour;
            m_HourCount = m_HourDone = 0;
            m_HourTime = m_HourMaxTime = 0f;
            return line;
        }

        public string Print(bool isAuto)
        {
            string line = m_DayCount == 0 && m_DayDone == 0
                ? string.Empty
                : Line(isAuto ? "全天(自动)" : "全天", m_DayCount, m_DayDone, m_DayTime, m_DayMaxTime);
            m_DayCount = m_DayDone = 0;
            m_DayTime = m_DayMaxTime = 0f;
            return line;
        }

        private string Line(string period, int count, int done, float time, float maxTime)
        {
            float average = done > 0 ? time / done : 0f;
            return $"{m_Type} {period}: 排队{count} 完成{done} 等待中{m_Waiting} 平均{average:F2}秒 最长{maxTime:F2}秒";
        }
    }
}
