/*
 * Validates names and free text entered by players, and looks up castle level experience. Each
 * Verify method runs a fixed chain of checks and returns null when the input passes, or a string
 * error key for the first check that fails. The chain is a weighted length check (CheckNameFormat
 * or CalcTextLength), then the character whitelist in RegexName, then a WordFilter lookup when
 * checkLegal is true. Weighted length counts Chinese, Korean and Japanese characters as 2 and
 * ASCII-style letters and digits as 1. The three regexes are built once per component and shared
 * by all calls.
 */
using ETModel;
using System.Text.RegularExpressions;

namespace ETHotfix
{
	/// <summary>
	/// Registered for the framework's awake event; it forwards the event to PlayerHelper.Awake,
	/// which has an empty body.
	/// </summary>
	[ObjectSystem]
	public class PlayerHelperAwakeSystem : AwakeSystem<PlayerHelper>
	{
		public override void Awake(PlayerHelper self)
		{
			self.Awake();
		}
	}

	[HideInHierarchy]
	public class PlayerHelper : SingleComponent<PlayerHelper>
	{
		private const string DefaultNamePrefix = "N_";
		private const string DefaultNameKey = "Dialog_new_zhg";

		/// <summary>
		/// Whitelist used by RegexName: one or more ASCII letters or digits, CJK unified ideographs
		/// U+4E00–U+9FA5, or Hangul syllables U+AC00–U+D7AF, with no spaces or punctuation. Kana
		/// counted by IsJapanese fall outside this set.
		/// </summary>
		private readonly Regex m_NameFormat = new Regex(@"^[A-Za-z0-9\u4e00-\u9fa5\uac00-\ud7af]+$");
		/// <summary>
		/// Matches one of three listed words followed by 1 to 3 digits, with nothing else around
		/// them; VerifyTeamName rejects such names with Name_System.
		/// </summary>
		private readonly Regex m_SpecialTeamRegrex = new Regex(@"^(阵容|陣容|진형)([0-9]{1,3})$");
		/// <summary>
		/// Same shape with a different word set and 1 to 5 digits. IsLegalName lets these names
		/// skip the word filter, and GetNameValue pulls their digits from group 2.
		/// </summary>
		private readonly Regex m_SpecialRegrex = new Regex(@"^(指挥官|指揮官|지휘관)([0-9]{1,5})$");

		public void Awake()
		{

		}

		public int GetPlayerExp(int level)
		{
			// Returns the Exp of this level's config row. Unlike the range overload, config is
			// dereferenced without a null check.
			CastleExpConfig config = CastleExpConfigCategory.Instance.Get(level);
			return config.Exp;
		}

		public long GetPlayerExp(int fromLevel, int toLevel)
		{
			int exp = 0;
			// Sums Exp for levels fromLevel up to toLevel - 1, which is the experience needed to
			// go from fromLevel to toLevel; e.g. 3 to 5 adds rows 3 and 4. fromLevel >= toLevel
			// gives 0, and a missing row adds 0.
			for (int i = fromLevel; i < toLevel; i++)
			{
				CastleExpConfig config = CastleExpConfigCategory.Instance.Get(i);
				exp += config?.Exp ?? 0;
			}
			return exp;
		}

		public string RegexName(string name)
		{
			// Null means valid. An empty string also returns Name_Require, because + needs at
			// least one character, and a null name makes Regex.IsMatch throw
			// ArgumentNullException.
			if (!m_NameFormat.IsMatch(name))
			{
				return "Name_Require";
			}
			return null;
		}

		public bool IsSpecialTeamName(string name)
		{
			return m_SpecialTeamRegrex.IsMatch(name);
		}

		public bool IsLegalName(string name)
		{
			// Names matching the special pattern are accepted without consulting WordFilter.
			if (m_SpecialRegrex.IsMatch(name))
			{
				return true;
			}

			return WordFilter.I.CheckName(name);
		}

		public string GetNameValue(string name)
		{
			Match match = m_SpecialRegrex.Match(name);
			if (match.Success)
			{
				// Group 2 holds the digit run, so the word followed by 42 yields "42"; a name that
				// does not match gives null.
				return match.Groups[2]?.Value;
			}
			return null;
		}

		/// <summary>
        /// 是否是认可字符(中文、韩文、日文)
        /// </summary>
        private bool IsWord(char ch)
        {
            // Any character accepted here weighs 2 in both length counters.
            return IsChinese(ch) || IsKorean(ch) || IsJapanese(ch);
        }

        /// <summary>
        /// 是否是中文字符
        /// </summary>
        private bool IsChinese(char ch)
        {
            if (ch >= 0x4E00 && ch <= 0x9FFF)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否是韩文字符
        /// </summary>
        private bool IsKorean(char ch)
        {
            if (ch >= 0xAC00 && ch <= 0xD7AF)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否是日文字符
        /// </summary>
        private bool IsJapanese(char ch)
        {
            // These ranges cover iteration marks, hiragana, katakana and the katakana phonetic
            // extensions; U+30FB between the two katakana spans is excluded.
            if ((ch >= 0x3005 && ch <= 0x3007) ||
                (ch >= 0x3041 && ch <= 0x3096) ||
                (ch >= 0x309D && ch <= 0x309F) ||
                (ch >= 0x30A1 && ch <= 0x30FA) ||
                (ch >= 0x30FC && ch <= 0x30FF) ||
                (ch >= 0x31F0 && ch <= 0x31FF))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 显示名称格式检查(支持中韩日文半角全角数字、英文大小写)
        /// </summary>
        private string CheckNameFormat(string name, int min, int max)
        {
            // Null or empty input is rejected first, so the loop always sees at least one
            // character.
            if (string.IsNullOrEmpty(name))
            {
                return "Name_NotNull";
            }

            int len = 0;
            foreach (char ch in name)
            {
                // The checks run in this order for each character, and the first error returns at
                // once; e.g. "ab c" returns Name_WhiteSpace at the space.
                if (IsWord(ch))
                {
                    len += 2;
                    continue;
                }

                if (char.IsPunctuation(ch) || char.IsSymbol(ch))
                {
                    return "Name_SpecialSymbols";
                }

                if (char.IsWhiteSpace(ch))
                {
                    return "Name_WhiteSpace";
                }

                // Letters and digits outside IsWord, such as ASCII, weigh 1; e.g. "Ab12" totals 4,
                // and so do two Chinese characters.
                if (char.IsLetterOrDigit(ch)) //非中文下的数字和字母	
                {
                    len += 1;
                }
                else //中文下的数字和字母
                {
                    // Anything else that reaches this branch weighs 2: characters that are not a
                    // word character, punctuation, symbol, whitespace, letter or digit, such as
                    // combining marks.
                    len += 2;
                }
            }

            // Both bounds are inclusive, so a length equal to min or max passes.
            if (len < min)
            {
                return "Name_TooShort";
            }

            if (len > max)
            {
                return "Name_TooLong";
            }

            return null;
        }

        /// <summary>
        /// 计算文本长度(中文算2个字符，ASCII中文字符算1个字符)
        /// </summary>
        public int CalcTextLength(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            int len = 0;
            foreach (char ch in text)
            {
                if (IsWord(ch))
                {
                    len += 2;
                    continue;
                }

                // Unlike CheckNameFormat, this count never fails. Punctuation weighs 1, while
                // whitespace, symbols and any other characters weigh 2; e.g. "a, b" is 1+1+2+1 =
                // 5.
                if (char.IsLetterOrDigit(ch) || char.IsPunctuation(ch))
                {
                    len += 1;
                    continue;
                }

                len += 2;
            }

            return len;
        }

        /// <summary>
        /// 验证玩家名称
        /// </summary>
        public string VerifyName(string name, bool checkLegal = true, bool checkFormat = true)
        {
            //格式检查
            if (checkFormat)
            {
                // Weighted length must be 4 to 12. With checkFormat false the null/empty guard is
                // skipped, so callers must then pass a non-null name or RegexName throws.
                string error = CheckNameFormat(name, 4, 12);
                if (error != null) return error;
            }

            // Runs after the length check, so Name_SpecialSymbols and Name_WhiteSpace are reported
            // before the generic Name_Require.
            string errorStr = RegexName(name);
            if (errorStr != null) return errorStr;

            //文本检查
            if (checkLegal && !IsLegalName(name))
            {
                return "Name_Ban";
            }

            return null;
        }

        /// <summary>
        /// 验证队伍名称
        /// </summary>
        public string VerifyTeamName(string name, bool checkLegal = true)
        {
            //格式检查
            string error = CheckNameFormat(name, 1, 12);
            if (error != null) return error;

            string errorStr = RegexName(name);
            if (errorStr != null) return errorStr;

            // Names matching m_SpecialTeamRegrex are reserved and rejected even when checkLegal is
            // false.
            if (IsSpecialTeamName(name))
            {
                return "Name_System";
            }

            // Calls WordFilter directly rather than IsLegalName, so names matching m_SpecialRegrex
            // get no bypass here.
            if (checkLegal)
            {
                //文本检查
                if (!WordFilter.I.CheckName(name))
                {
                    return "Name_Ban";
                }
            }

            return null;
        }

        /// <summary>
        /// 验证阵容预设名称
        /// </summary>
        public string VerifyTeamPresetName(string name, bool checkLegal = true)
        {
            //格式检查
            string error = CheckNameFormat(name, 1, 10);
            // Preset names allow a weighted length of 1 to 10 and have no reserved-name check.
            if (error != null) return error;

            string errorStr = RegexName(name);
            if (errorStr != null) return errorStr;

            if (checkLegal)
            {
                //文本检查
                if (!WordFilter.I.CheckName(name))
                {
                    return "Name_Ban";
                }
            }

            return null;
        }

        /// <summary>
        /// 验证军团名称
        /// </summary>
        public string VerifyLegionName(string name, bool checkLegal = true, bool checkFormat = true)
        {
            //格式检查
            if (checkFormat)
            {
                // Legion names allow a weighted length of 4 to 14.
                string error = CheckNameFormat(name, 4, 14);
                if (error != null) return error;
            }

            string errorStr = RegexName(name);
            if (errorStr != null) return errorStr;

            if (checkLegal)
            {
                //文本检查
                if (!WordFilter.I.CheckName(name))
                {
                    return "Name_Ban";
                }
            }

            return null;
        }

        /// <summary>
        /// 验证军团公告
        /// </summary>
        public string VerifyLegionNotice(string text, bool checkLegal = true)
        {
            //长度检查
            int textLength = CalcTextLength(text);
            // Notices have no minimum: null or empty gives length 0 and passes. The cap is 80
            // weighted units, e.g. 40 Chinese characters.
            if (textLength > 80)
            {
                return "Legion_Notice_TooLong";
            }

            // Free text is checked with WordFilter.CheckWord, whereas names use CheckName.
            if (checkLegal && !WordFilter.I.CheckWord(text))
            {
                return "Legion_Notice_Ban";
            }

            return null;
        }

        /// <summary>
        /// 验证军团口号
        /// </summary>
        public string VerifyLegionSlogan(string text, bool checkLegal = true)
        {
            // An empty slogan is allowed and skips every check; any other slogan needs 4 to 40
            // weighted units.
            if (string.IsNullOrEmpty(text)) return null;

            //长度检查
            int textLength = CalcTextLength(text);
            if (textLength < 4)
            {
                return "Legion_Slogan_TooShort";
            }
            if (textLength > 40)
            {
                return "Legion_Slogan_TooLong";
            }

            if (checkLegal && !WordFilter.I.CheckWord(text))
            {
                return "Legion_Slogan_Ban";
            }

            return null;
        }

        /// <summary>
        /// 验证英雄留言
        /// </summary>
        public string VerifyHeroComment(string text, bool checkLegal = true)
        {
            // Empty comments pass; non-empty ones may be up to 100 weighted units.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            //长度检查
            int textLength = CalcTextLength(text);
            if (textLength > 100)
            {
                return "Hero_Comment_TooLong";
            }

            if (checkLegal && !WordFilter.I.CheckWord(text))
            {
                return "Hero_Comment_Ban";
            }

            return null;
        }

        /// <summary>
        /// 验证英雄计划名称
        /// </summary>
        public string VerifyHeroSpiritPlanName(string name, bool checkLegal = true)
        {
            //格式检查
            string errorStr = RegexName(name);
            // Plan names get no length or empty check, only the whitelist and the filter. An empty
            // string fails with Name_Require, and null makes RegexName throw.
            if (errorStr != null) return errorStr;

            if (checkLegal)
            {
                //文本检查
                if (!WordFilter.I.CheckName(name))
                {
                    return "Name_Ban";
                }
            }

            return null;
        }
	}
}
