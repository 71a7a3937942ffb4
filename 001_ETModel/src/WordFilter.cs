using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 屏蔽字: masks each banned word in a chat text with '*' (one per character). The banned words
    /// are Words; nothing in the code names where they come from, so the set starts empty.
    /// </summary>
    public class WordFilter
    {
        public static readonly WordFilter I = new WordFilter();

        public readonly HashSet<string> Words = new HashSet<string>();

        public string Filter(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            foreach (string word in this.Words)
            {
                if (!string.IsNullOrEmpty(word) && text.Contains(word))
                {
                    text = text.Replace(word, new string('*', word.Length));
                }
            }

            return text;
        }
    }
}
