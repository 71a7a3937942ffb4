using System;

namespace ETModel
{
    /// <summary>
    /// Easing curves of the tweens: each goes from `from` (t = 0) to `to` (t = 1) along its curve.
    /// </summary>
    public static class TweenUtil
    {
        /// <summary>
        /// Quartic ease-in: slow at the start (t^4).
        /// </summary>
        public static Fix64 InQuart(Fix64 from, Fix64 to, Fix64 t)
        {
            return from + (to - from) * t * t * t * t;
        }

        /// <summary>
        /// Half a sine wave: from `from` up to `to` at t = 0.5 and back to `from` at t = 1 (the arc
        /// of a unit knocked into the air).
        /// </summary>
        public static Fix64 Sin(Fix64 from, Fix64 to, Fix64 t)
        {
            return from + (to - from) * (Fix64)Math.Sin(Math.PI * t.flt_value);
        }
    }
}
