/*
 * Decides whether a minor's account may keep playing, returning null to allow play or a
 * localization key naming the reason. CheckAntiAddiction first skips adults, users without the
 * auth flag and servers with the feature off. It then applies a night curfew and finally a daily
 * online limit, which is larger on holidays as judged by IsHoliday. Load empties both override
 * sets on awake and on every reload, so until they are refilled, holidays are just Saturdays and
 * Sundays.
 */
using System;
using System.Linq;

using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class AntiAddictionAwakeSystem : AwakeSystem<AntiAddictionComponent>
    {
        public override void Awake(AntiAddictionComponent self)
        {
            AntiAddictionSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class AntiAddictionLoadSystem : LoadSystem<AntiAddictionComponent>
    {
        public override void Load(AntiAddictionComponent self)
        {
            AntiAddictionSystem.Load(self);
        }
    }

    public static class AntiAddictionSystem
    {
        public static void Awake(this AntiAddictionComponent self)
        {
            self.Load();
        }

        public static void Load(this AntiAddictionComponent self)
        {
            self.HoliDays.Clear();
            self.WorkDays.Clear();
        }

        /// <summary>
        /// An explicit holiday list wins over the workday list, and both win over the weekday rule.
        /// Lookups use the exact time value (seconds), so callers must pass the start-of-day time.
        /// </summary>
        public static bool IsHoliday(this AntiAddictionComponent self, long time)
        {
            if(self.HoliDays.Contains(time))
            {
                return true;
            }
            if (self.WorkDays.Contains(time))
            {
                return false;
            }
            DateTime day = DateMgr.Game.GetDate(time);
            DayOfWeek week = day.DayOfWeek;
            if (week == DayOfWeek.Sunday || week == DayOfWeek.Saturday)
            {
                return true;
            }
            return false;
        }

        public static string CheckAntiAddiction(this AntiAddictionComponent self, User user, long dayStartTime)
        {
            if(!App.EnableAntiAddiction)
            {
                return null;
            }
            if(!user.IsAutiAddicationAuth || user.IsAdult)
            {
                return null;
            }
            string error = null;
            try
            {
                DateTime date = DateMgr.Game.GetDate();
                // The curfew uses the current game time, not dayStartTime. Any hour from 22
                // through 7 refuses play at once, whatever the online total.
                if(date.Hour >= 22 || date.Hour < 8)
                {
                    return "Anti_ForbidTime_CheckFailed";
                }
                bool holiday = self.IsHoliday(dayStartTime);
                if (holiday)
                {
                    // The comparison is >=, so reaching the limit exactly already fails.
                    if (user.DailyOnline >= Second.ThreeHour)
                    {
                        error = "Anti_GameTime_Overload_H";
                    }
                }
                else
                {
                    if (user.DailyOnline >= Second.OneHour + Second.HalfHour)
                    {
                        error = "Anti_GameTime_Overload_W";
                    }
                }
            }
            catch(Exception ex)
            {
                error = "Anti_IDCard_Wrongful";
                Log.Error($"用户{user.Account}校验实名认证失败：{ex}");
            }
            return error;
        }
    }
}
