using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// Helpers shared by the hotfix code.
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// A flat array of key, value pairs as a dictionary (a trailing odd entry is ignored).
        /// The pair layout is a guess from the callers (CommonExHelper.GetLevelNum: chapter, count).
        /// </summary>
        public static Dictionary<int, int> Array2Dict(int[] array)
        {
            Dictionary<int, int> dict = new Dictionary<int, int>();
            if (array == null)
            {
                return dict;
            }

            for (int i = 0; i + 1 < array.Length; i += 2)
            {
                dict[array[i]] = array[i + 1];
            }

            return dict;
        }
    }
}
