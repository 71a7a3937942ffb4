using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The static forms of DData's copies and sums, as the code calls them.
    /// </summary>
    public static class DDataHelper
    {
        /// <summary>
        /// QueryEnum for the Hotfix's enums (a number or a member name).
        /// </summary>
        public static T QueryHEnum<T>(this DData self, string key, bool cache = true) where T : struct, System.Enum
        {
            return self.QueryEnum<T>(key, cache);
        }

        /// <summary>
        /// A deep copy of the data (nothing shared with it); null for null.
        /// </summary>
        public static DData CopyData(DData source)
        {
            if (source == null)
            {
                return null;
            }
            DData copy = new DData(source.Count);
            copy.CopyEx(source);
            return copy;
        }

        public static void CopyEx(DData target, DData source)
        {
            target.CopyEx(source);
        }

        public static void PlusFix64(DData target, string key, Fix64 value)
        {
            target.PlusFix64(key, value);
        }
    }
}
