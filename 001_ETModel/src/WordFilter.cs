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

        /// <summary>
        /// The words that mark a text as a fraud (contacts, trading); as with Words, nothing names
        /// where they come from, so the set starts empty.
        /// </summary>
        public readonly HashSet<string> FraudWords = new HashSet<string>();

        /// <summary>
        /// The words a name may not hold (the web admin's RegexNames, as Words are its RegexWords and
        /// FraudWords its RegexFraud); as with Words, the set starts empty.
        /// </summary>
        public readonly HashSet<string> NameWords = new HashSet<string>();

        /// <summary>
        /// Whether the text holds no banned word.
        /// </summary>
        public bool CheckWord(string text)
        {
            return !Contains(this.Words, text);
        }

        /// <summary>
        /// Whether the text holds no fraud word.
        /// </summary>
        public bool CheckFraud(string text)
        {
            return !Contains(this.FraudWords, text);
        }

        /// <summary>
        /// Whether the name holds no banned name word.
        /// </summary>
        public bool CheckName(string name)
        {
            return !Contains(this.NameWords, name);
        }

        private static bool Contains(HashSet<string> words, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            foreach (string word in words)
            {
                if (!string.IsNullOrEmpty(word) && text.Contains(word))
                {
                    return true;
                }
            }

            return false;
        }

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
