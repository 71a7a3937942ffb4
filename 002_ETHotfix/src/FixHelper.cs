/*
 * Fixed-point Fix64/Fix3 helpers for positions and ranges, mostly along the x axis. They cover
 * conversions from Unity vectors and floats, forward-range and rectangle tests, an angle between
 * two points, and a segment-versus-rectangle intersection test. All members are static and share
 * no mutable state; GetDirection converts to float to use Mathf.Atan.
 */
using ETModel;
using System;
using UnityEngine;

namespace ETHotfix
{
    public static class FixHelper
    {
        public const int IntZero = 0;
        public const int IntOne = 1;
        public const int IntTwo = 2;
        public const int TenInt = 10;
        public const int HundredInt = 100;
        public const float OneF = 1f;
        public static readonly Fix64 Zero = Fix64.zero;
        public static readonly Fix64 One = Fix64.one;

        public static Int32 MicroSec(this Single value)
        {
            return Fix64.New(value).MicroSec();
        }
        /// <summary>
        /// Scales by 1000 and keeps the int_value, so 1.5 gives 1500.
        /// </summary>
        public static Int32 MicroSec(this Fix64 value)
        {
            return (value * 1000).int_value;
        }

        public static Fix3 ToFix3(this Vector3 vector3)
        {
            return Fix3.New(vector3.x, vector3.y, vector3.z);
        }

        /// <summary>
        /// A Vector2 maps to x and y, with z set to 0.
        /// </summary>
        public static Fix3 ToFix3(this Vector2 vector3)
        {
            return Fix3.New(vector3.x, vector3.y, 0);
        }

        /// <summary>
        /// Multiplies only x by direct, so a direct of -1 mirrors the offset horizontally while y
        /// and z stay as passed.
        /// </summary>
        public static Fix3 GetRealOffset(Fix3 offset, Single direct)
        {
            offset.x *= direct;
            return offset;
        }

        /// <summary>
        /// 获取区域范围
        /// </summary>
        public static Fix64 GetArea(Fix3 a, Fix3 b)
        {
            // Only the x distance is measured and y and z are ignored; x values 3 and 7 give 4.
            return Fix64.Abs((a.x - b.x));
        }

        /// <summary>
        /// True when x2 lies within area of x1 on the side chosen by isForward. Forward needs x1
        /// &lt;= x2 &lt;= x1 + area, and backward needs x1 - area &lt;= x2 &lt;= x1. Example: x1 5,
        /// x2 8, area 3 passes forward but not backward.
        /// </summary>
        public static bool IsForwardArea(Fix64 x1, Fix64 x2, Fix64 area, bool isForward)
        {
            if (isForward)
            {
                return x2 >= x1 && (x2 - x1) <= area;
            }
            return x2 <= x1 && (x1 - x2) <= area;
        }

        /// <summary>
        /// Returns the angle in degrees from from to to in the x/y plane. A zero x difference
        /// returns 90 or -90, giving 90 when the points coincide. A negative x adds 180 because
        /// Atan alone covers only -90..90, so leftward directions fall between 90 and 270.
        /// </summary>
        public static Single GetDirection(Fix3 from, Fix3 to)
        {
            Fix3 a = to - from;
            if (a.x == 0)
            {
                return a.y >= 0 ? 90 : -90;
            }
            if (a.x < 0)
            {
                return (UnityEngine.Mathf.Atan((a.y / a.x).flt_value) * UnityEngine.Mathf.Rad2Deg + 180);
            }
            return (UnityEngine.Mathf.Atan((a.y / a.x).flt_value) * UnityEngine.Mathf.Rad2Deg);
        }

        /// <summary>
        /// Missing components default to zero, so a two-element array gives z = 0 and a null array
        /// gives Fix3.zero.
        /// </summary>
        public static Fix3 Array2Vector(Fix64[] array)
        {
            Fix3 res = Fix3.zero;
            if (array != null)
            {
                if (array.Length >= 1)
                {
                    res.x = array[0];
                }
                if (array.Length >= 2)
                {
                    res.y = array[1];
                }
                if (array.Length >= 3)
                {
                    res.z = array[2];
                }
            }
            return res;
        }

        /// <summary>
        /// Same x range test as IsForwardArea. Only when yDist is positive and the x test passed
        /// does it also require the y difference to be at most yDist.
        /// </summary>
        public static Boolean IsForwardRect(Fix3 pos1, Fix3 pos2, Fix64 area, Boolean isForward, Fix64 yDist)
        {
            Boolean res;
            if (isForward)
            {
                res = pos2.x >= pos1.x && (pos2.x - pos1.x) <= area;
            }
            else
            {
                res = pos2.x <= pos1.x && (pos1.x - pos2.x) <= area;
            }
            if (yDist > 0 && res)
            {
                res = Fix64.Abs(pos1.y - pos2.y) <= yDist;
            }
            return res;
        }

        ///<summary>
        ///判断线段是否与矩形相交
        /// </summary> 
        /// <param name="startPos">线段起点</param>
        /// <param name="endPos">线段终点</param>
        /// <param name="recPos">矩形中心点</param>
        /// <param name="width">矩形一半长</param>
        /// <param name="height">矩形一半高</param>
        public static bool IsLineIntersectRectangle(Fix3 startPos, Fix3 endPos, Fix3 recPos, Fix64 width, Fix64 height)
        {
            Fix64 X1 = startPos.x;
            Fix64 Y1 = startPos.y;
            Fix64 X2 = endPos.x;
            Fix64 Y2 = endPos.y;
            Fix64 Z1 = recPos.x;
            Fix64 Z2 = recPos.y;
            Fix64 W = width;
            Fix64 H = height;
            // For positive width and height, (x, y) is the top-left corner and (x1, y1) the
            // bottom-right. a, b and c define the line a*X + b*Y + c = 0 through both segment
            // ends; z is never used.
            var x = Z1 - W;
            var y = Z2 + H;
            var x1 = Z1 + W;
            var y1 = Z2 - H;
            var a = Y1 - Y2;
            var b = X2 - X1;
            var c = X1 * Y2 - X2 * Y1;

            //矩形的对角顶点分别位于直线两侧
            if (((a * x + b * y + c >= 0 && a * x1 + b * y1 + c <= 0) || (a * x + b * y + c <= 0 && a * x1 + b * y1 + c >= 0) || (a * x + b * y1 + c >= 0 && a * x1 + b * y + c <= 0) || (a * x + b * y1 + c <= 0 && a * x1 + b * y + c >= 0)))
            {
                // The swaps order the bounds so that x <= x1 and y >= y1, even when width or
                // height is negative.
                if (x > x1)
                {
                    var tmp = x;
                    x = x1;
                    x1 = tmp;
                }
                if (y < y1)
                {
                    var tmp = y;
                    y = y1;
                    y1 = tmp;
                }
                // Once the infinite line is known to cross the rectangle, the segment is rejected
                // only if both ends lie beyond the same side; this excludes lines that meet the
                // rectangle outside the segment.
                if (X1 < x && X2 < x) return false;
                else if (X1 > x1 && X2 > x1) return false;
                else if (Y1 > y && Y2 > y) return false;
                else if (Y1 < y1 && Y2 < y1) return false;
                else
                    return true;
            }
            else
            {
                return false;
            }

        }
    }
}
