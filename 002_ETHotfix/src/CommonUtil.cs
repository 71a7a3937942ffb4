using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Helpers shared by the hotfix code.
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// The methods a handler's name is looked up among by reflection: its instance methods,
        /// public or not (bound to the handler).
        /// </summary>
        public const BindingFlags MethodFlag = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The same for static methods, public or not.
        /// </summary>
        public const BindingFlags MethodStaticFlag = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// One of the items picked at random; default when there are none.
        /// </summary>
        public static T SelectItem<T>(RandomX random, ICollection<T> items)
        {
            return items.Count == 0 ? default : items.ElementAt(random.Next(items.Count));
        }

        /// <summary>
        /// The head of the text that fits the width, a character beyond ASCII counting 2 (the
        /// width of a wide character is guessed from how names are shown).
        /// </summary>
        public static string CutStringByWidth(string text, int width)
        {
            int used = 0;
            for (int i = 0; i < text.Length; ++i)
            {
                used += text[i] < 128 ? 1 : 2;
                if (used > width)
                {
                    return text.Substring(0, i);
                }
            }

            return text;
        }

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
