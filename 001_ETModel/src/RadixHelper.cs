namespace ETModel
{
    /// <summary>
    /// Ids as short strings and back: a role's guid, an item's or a unit's index is its numeric id
    /// written in base 36 (0-9, a-z).
    /// </summary>
    public static class RadixHelper
    {
        private const string Digits = "0123456789abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Ids up to this value are robots.
        /// </summary>
        public const long MaxRobotId = 80000;

        public static string UID(this int id)
        {
            return UID((long)id);
        }

        public static string UID(this long id)
        {
            if (id == 0)
            {
                return "0";
            }

            bool negative = id < 0;
            ulong value = negative ? (ulong)(-(id + 1)) + 1 : (ulong)id;
            char[] chars = new char[14];
            int index = chars.Length;
            while (value > 0)
            {
                chars[--index] = Digits[(int)(value % 36)];
                value /= 36;
            }

            if (negative)
            {
                chars[--index] = '-';
            }

            return new string(chars, index, chars.Length - index);
        }

        /// <summary>
        /// 0 for null, empty or a string that is not an id.
        /// </summary>
        public static long UID(this string uid)
        {
            if (!IsUID(uid))
            {
                return 0;
            }

            bool negative = uid[0] == '-';
            long value = 0;
            for (int i = negative ? 1 : 0; i < uid.Length; ++i)
            {
                value = unchecked(value * 36 + Digits.IndexOf(char.ToLowerInvariant(uid[i])));
            }

            return negative ? -value : value;
        }

        public static bool IsUID(this string uid)
        {
            if (string.IsNullOrEmpty(uid) || uid == "-")
            {
                return false;
            }

            for (int i = uid[0] == '-' ? 1 : 0; i < uid.Length; ++i)
            {
                if (Digits.IndexOf(char.ToLowerInvariant(uid[i])) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The server (app id) an id was made on: its top 16 bits.
        /// </summary>
        public static int AppId(this long id)
        {
            return (int)(id >> 48);
        }

        public static int AppId(this string uid)
        {
            return AppId(UID(uid));
        }

        /// <summary>
        /// The time (unix seconds) an id was made: IdGenerater counts up from the start time in
        /// the bits above the low 16, under the app id's top 16 bits.
        /// </summary>
        public static long GetTime(this string uid)
        {
            return ((UID(uid) & 0xFFFFFFFFFFFFL) >> 16) + 1500000000L;
        }

        public static bool IsRobot(string guid)
        {
            return UID(guid) <= MaxRobotId;
        }
    }
}
