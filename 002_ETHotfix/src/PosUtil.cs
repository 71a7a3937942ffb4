/*
 * Provides 2D and 3D position helpers for battles: parabolas for thrown paths, xy distances,
 * angles in degrees, forward-range checks and offset points along a line.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public static class PosUtil
    {
        /// <summary>
        /// Returns a and b such that y = b - (x + a)^2 passes through both points; b is taken from
        /// `to`, and a solves the `from` equation.
        /// </summary>
        public static ParabolicEquation GetEquation(Vector2 from, Vector2 to)
        {
            var a = (from.y - to.y - Mathf.Pow(to.x, 2) + Mathf.Pow(from.x, 2)) / (2 * (to.x - from.x));
            var b = to.y + Mathf.Pow(to.x + a, 2);
            return new ParabolicEquation(a, b);
        }

        public static Vector3 GetParabolaInitVelocity(Vector3 from, Vector3 to, float gravity = 9.8f, float heightOff = 0, float rangeOff = 0.11f)
        {
            var initVelocity = new Vector3();
            var toXZ = new Vector3(to.x, 0, to.z);
            var fromXZ = new Vector3(from.x, 0, from.z);
            Vector3 velocityXZ = toXZ - fromXZ;

            var range = velocityXZ.magnitude;
            range += rangeOff;
            Vector3 velocityXZNor = velocityXZ.normalized;

            // The apex is the target height plus heightOff, never lower than the start.
            var target = to.y + heightOff;
            if (target < from.y)
            {
                target = from.y;
            }
            // Vertical speed to reach the apex is sqrt(-2 * gravity * rise), and negative roots
            // are clamped to 0. With gravity -10, a start at 0 and an apex at 5, the speed is 10.
            var velocityY = -2 * gravity * (target - from.y);
            if (velocityY < 0f) velocityY = 0;
            initVelocity.y = Mathf.Sqrt(velocityY);

            velocityY = -2 * (target - from.y) / gravity;
            if (velocityY < 0f) velocityY = 0;
            // t1 is the rise time and t2 the fall from the apex to to.y; in the example each is 1
            // second, so t is 2.
            var t1 = Mathf.Sqrt(velocityY);

            velocityY = -2 * (target - to.y) / gravity;
            if (velocityY < 0f) velocityY = 0;
            var t2 = Mathf.Sqrt(velocityY);

            var t = t1 + t2;
            // Horizontal speed spreads range plus rangeOff over t along the xz direction; a 4-unit
            // range gives 4.11 / 2 = 2.055.
            var velocityXZ_Mag = range / t;
            initVelocity.x = velocityXZ_Mag * velocityXZNor.x;
            initVelocity.z = velocityXZ_Mag * velocityXZNor.z;

            return initVelocity;
        }

        public static Vector3 GetParabolaNextPosition(Vector3 position, Vector3 velocity, float gravity, float time)
        {
            // Velocity is updated before the position step; the velocity is a struct copy, so the
            // caller's value is not changed.
            velocity.y += gravity * time;
            var result = position + velocity * time;
            return result;
        }

        /// <summary>
        /// Measures in the xy plane only; z is ignored.
        /// </summary>
        public static float GetDistance(Vector3 a, Vector3 b)
        {
            var dx = a.x - b.x;
            var dy = a.y - b.y;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Only the horizontal x gap is measured.
        /// </summary>
        public static float GetArea(Vector3 a, Vector3 b)
        {
            return Mathf.Abs(a.x - b.x);
        }

        /// <summary>
        /// Returns the angle from `from` to `to` in degrees; a straight vertical gives 90 or -90.
        /// </summary>
        public static float GetDirection(Vector3 from, Vector3 to)
        {
            var h = to - from;
            if (h.x == 0)
            {
                if (h.y >= 0) return 90;
                else return -90;
            }
            // Leftward vectors add 180: (-1, 1) gives -45 + 180 = 135.
            if (h.x < 0)
                return Mathf.Atan(h.y / h.x) * 57.29578f + 180;
            return Mathf.Atan(h.y / h.x) * 57.29578f;
        }

        public static float GetAngle(Vector2 a)
        {
            var x = Mathf.Atan2(a.y, a.x);
            // Measured from +y rather than +x: (0, 1) gives 0 and (1, 0) gives -90.
            return x * 57.29578f - 90;
        }

        /// <summary>
        /// True when x2 lies ahead of x1 in the facing direction and no more than area away.
        /// </summary>
        public static bool IsForwardArea(float x1, float x2, float area, bool isForward)
        {
            if (isForward)
                return x2 >= x1 && x2 - x1 <= area;
            return x2 <= x1 && x1 - x2 <= area;
        }

        public static bool IsForwardRect(Vector3 pos1, Vector3 pos2, float area, bool isForward, float yDist = 0.6f)
        {
            var result = IsForwardArea(pos1.x, pos2.x, area, isForward);
            // A yDist of 0 or less skips the row check.
            if (yDist > 0 && result)
            {
                result = Mathf.Abs(pos1.y - pos2.y) <= yDist;
            }
            return result;
        }

        public static Fix64 GetWorldZ(Fix64 y, int battleType)
        {
            // Same formula as MapComponent.GetWorldZ, reached through MapComponent.Instance.
            var height = y - MapComponent.Instance.GetBattleHeight(battleType);
            // 这里的10写配置里的行数
            height = (height + 10) * 20;
            return height;
        }

        public static Vector2 GetLinePoint(Vector2 startPos, Vector2 endPos, float x, float y)
        {
            // x moves along the start-to-end direction; y moves along its left-hand perpendicular.
            // Start (0,0), end (2,0), x 1 and y 1 give (1,1).
            Vector2 attackDirection = (endPos - startPos).normalized;
            Vector2 basePos = startPos + attackDirection * x;
            if (y != 0)
            {
                //以startPos为中心 修正y作为偏移
                basePos.x += -attackDirection.y * y;
                basePos.y += attackDirection.x * y;
            }

            return basePos;
        }
    }
}
