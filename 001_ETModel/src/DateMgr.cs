using System;
using System.Globalization;

namespace ETModel
{
    /// <summary>
    /// A clock in seconds since 1970 (UTC), with days, weeks, months and years counted in the zone
    /// ZoneOffset (seconds east of UTC). Game can be shifted and sped up by GM commands; Local is
    /// never changed and follows the real time.
    /// Game milliseconds = real + ShiftTimeValue + (real - StartTimeOfScale) * (TimeScale - 1).
    /// </summary>
    public class DateMgr
    {
        public const int DayS = 86400;
        public const int OneDaySec = DayS;
        public const int SECOND_OF_DAY = DayS;
        private const int WeekS = 7 * DayS;

        public static readonly DateMgr Game = new DateMgr((int) TimeZoneInfo.Local.BaseUtcOffset.TotalSeconds);
        public static readonly DateMgr Local = new DateMgr((int) TimeZoneInfo.Local.BaseUtcOffset.TotalSeconds);

        public DateMgr(int zoneOffset)
        {
            this.ZoneOffset = zoneOffset;
        }

        public int ZoneOffset { get; }

        public int TimeScale { get; private set; } = 1;

        /// <summary>Real milliseconds at which the current TimeScale took effect.</summary>
        public long StartTimeOfScale { get; private set; }

        /// <summary>Milliseconds added to the real time.</summary>
        public long ShiftTimeValue { get; private set; }

        public long GetRealMillisecond()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public long GetMillisecond()
        {
            long real = this.GetRealMillisecond();
            return real + this.ShiftTimeValue + (real - this.StartTimeOfScale) * (this.TimeScale - 1);
        }

        public int Now => (int) (this.GetMillisecond() / 1000);

        /// <summary>Game time becomes the real time plus value from now on.</summary>
        public void SetShiftTimeValue(long value)
        {
            this.StartTimeOfScale = this.GetRealMillisecond();
            this.ShiftTimeValue = value;
        }

        public void AddShiftTimeValue(long value)
        {
            this.ShiftTimeValue += value;
        }

        /// <summary>The time reached so far is kept; only its pace from now on changes.</summary>
        public void SetTimeScale(int scale)
        {
            long real = this.GetRealMillisecond();
            this.ShiftTimeValue += (real - this.StartTimeOfScale) * (this.TimeScale - 1);
            this.StartTimeOfScale = real;
            this.TimeScale = scale;
        }

        /// <summary>The time as a date in the zone.</summary>
        public DateTime GetDate(long time)
        {
            return new DateTime(1970, 1, 1).AddSeconds(time + this.ZoneOffset);
        }

        public DateTime GetDate()
        {
            return this.GetDate(this.Now);
        }

        public DateTime NowDate => this.GetDate();

        private int ToTime(DateTime date)
        {
            return (int) ((date - new DateTime(1970, 1, 1)).Ticks / TimeSpan.TicksPerSecond) - this.ZoneOffset;
        }

        public string GetTimeDesc(long time, string format)
        {
            return this.GetDate(time).ToString(format, CultureInfo.InvariantCulture);
        }

        public string GetFormatTime(string format)
        {
            return this.GetTimeDesc(this.Now, format);
        }

        public string NowFormat => this.GetFormatTime("yyyyMMddHHmmss");

        public string NowStdFormat => this.GetDate().AddMilliseconds(this.GetMillisecond() % 1000).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        /// <summary>Reads a date in the zone; the seconds of it.</summary>
        public int GetTime(string desc, string format = "yyyyMMddHHmmss")
        {
            return this.ToTime(DateTime.ParseExact(desc, format, CultureInfo.InvariantCulture));
        }

        /// <summary>The days since 1970-01-01 in the zone.</summary>
        public int GetLocalDay(long time)
        {
            return (int) Math.Floor((time + this.ZoneOffset) / (double) DayS);
        }

        public int GetLocalDay()
        {
            return this.GetLocalDay(this.Now);
        }

        /// <summary>The weeks (Monday to Sunday) since the one of 1970-01-01 in the zone.</summary>
        public int GetLocalWeek(long time)
        {
            // 1970-01-01 was a Thursday, the fourth day of its week.
            return (int) Math.Floor((time + this.ZoneOffset + 3L * DayS) / (double) WeekS);
        }

        public int GetDayStartTime(long time)
        {
            return this.GetLocalDay(time) * DayS - this.ZoneOffset;
        }

        public int GetDayStartTime()
        {
            return this.GetDayStartTime(this.Now);
        }

        /// <summary>Monday 00:00 of the week.</summary>
        public int GetWeekStartTime(long time)
        {
            return this.GetLocalWeek(time) * WeekS - 3 * DayS - this.ZoneOffset;
        }

        public int GetWeekStartTime()
        {
            return this.GetWeekStartTime(this.Now);
        }

        public int GetMonthStartTime(long time)
        {
            DateTime date = this.GetDate(time);
            return this.ToTime(new DateTime(date.Year, date.Month, 1));
        }

        public int GetMonthStartTime()
        {
            return this.GetMonthStartTime(this.Now);
        }

        public int GetYearStartTime(long time)
        {
            return this.ToTime(new DateTime(this.GetDate(time).Year, 1, 1));
        }

        public bool IsSameDay(long time1, long time2)
        {
            return this.GetLocalDay(time1) == this.GetLocalDay(time2);
        }

        public bool IsSameDay(long time)
        {
            return this.IsSameDay(time, this.Now);
        }

        /// <summary>0 is Sunday, 6 is Saturday.</summary>
        public int GetDayOfWeek(long time)
        {
            return (int) this.GetDate(time).DayOfWeek;
        }

        public int GetDayOfWeek()
        {
            return this.GetDayOfWeek(this.Now);
        }

        public int GetHourOfDay()
        {
            return this.GetDate().Hour;
        }

        /// <summary>The time count units after the given one.</summary>
        public long GetOffsetTime(long time, int count, TimeUnitType unit)
        {
            switch (unit)
            {
                case TimeUnitType.Minute:
                    return time + count * 60L;
                case TimeUnitType.Hour:
                    return time + count * 3600L;
                case TimeUnitType.Weekly:
                    return time + count * (long) WeekS;
                case TimeUnitType.Monthly:
                    return this.ToTime(this.GetDate(time).AddMonths(count));
                default:
                    return time + count * (long) DayS;
            }
        }

        /// <summary>How many whole periods of interval units have passed from start to now.</summary>
        public int GetPeriods(long start, int interval, TimeUnitType unit)
        {
            long now = this.Now;
            if (interval <= 0 || now < start)
            {
                return 0;
            }

            if (unit != TimeUnitType.Monthly)
            {
                return (int) ((now - start) / this.GetOffsetTime(0, interval, unit));
            }

            int periods = 0;
            while (this.GetOffsetTime(start, (periods + 1) * interval, unit) <= now)
            {
                periods++;
            }

            return periods;
        }

        /// <summary>The day of the month, 1 to 31.</summary>
        public int GetMonthDay()
        {
            return this.GetDate().Day;
        }
    }
}
