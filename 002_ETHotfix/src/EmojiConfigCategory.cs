/*
 * Loads emoji rows and, after loading, maps each positive Type to the row's Key wrapped in square
 * brackets. Type2Key uses this map to turn a type number into text, so Key abc becomes [abc].
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    [Config(-1073741824)]
    public class EmojiConfigCategory : ACategory<EmojiConfig>
    {
        private Dictionary<int, string> m_TypeDict;
        public static EmojiConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
            this.m_TypeDict = new Dictionary<int, string>();
            this.dict.Foreach((key, value) =>
            {
                if (value.Type > 0)
                {
                    // Rows with Type 0 or below are skipped. For a repeated Type, the row visited
                    // last wins because the indexer overwrites.
                    m_TypeDict[value.Type] = "[" + value.Key + "]";
                }
            });
		}

        public string Type2Key(int type)
        {
            // Unknown types give string.Empty instead of throwing.
            if (!m_TypeDict.ContainsKey(type))
                return string.Empty;
            return m_TypeDict[type];
        }

        public override Type ConfigType { get { return typeof(EmojiConfig); } }

        public override string ConfigFile { get { return "EmojiConfig"; } }

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
