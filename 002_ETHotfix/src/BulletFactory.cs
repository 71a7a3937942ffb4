using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Shots of the battle: how long a shot flies from one point to another at a speed. A shot's
    /// time is taken over the straight distance on the x-y plane, as an arrow's path is
    /// (ArrowPathComponent), whatever its kind of flight.
    /// </summary>
    public static partial class BulletFactory
    {
        public static Fix64 LineTime(Fix3 startPos, Fix3 endPos, Fix64 speed)
        {
            return speed > Fix64.zero ? (endPos - startPos).magnitude2 / speed : Fix64.zero;
        }

        public static Fix64 GetShootTime(MoveType moveType, Fix3 startPos, Fix3 endPos, Fix64 speed)
        {
            return LineTime(startPos, endPos, speed);
        }

        public static Fix64 GetShootTime(int moveType, Fix3 startPos, Fix3 endPos, Fix64 speed)
        {
            return GetShootTime((MoveType)moveType, startPos, endPos, speed);
        }
    }
}
