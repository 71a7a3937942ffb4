using System;
using System.Text;

namespace ETModel
{
    public static class StringHelper
    {
        [ThreadStatic]
        private static StringBuilder s_Builder;

        /// <summary>
        /// An emptied builder of this thread, for building one string at a time: the next call
        /// empties it again, so take its string before that.
        /// </summary>
        public static StringBuilder GetStringBuilder()
        {
            s_Builder ??= new StringBuilder(64);
            s_Builder.Clear();
            return s_Builder;
        }
    }
}
