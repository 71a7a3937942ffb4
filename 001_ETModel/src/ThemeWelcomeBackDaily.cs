/*
 * Welcome-back theme that declares a static bit-flag value over key 0k. It also stores a battle
 * chapter under bc and a battle level under bl.
 */
namespace ETModel
{
	public class ThemeWelcomeBackDaily : ThemeWelcomeBackBase
	{
		public static readonly BitFlagValue32 LogInFlag = new BitFlagValue32("0k", 1);

		public int BattleChapter
		{
			get
			{
				return GetInt("bc");
			}
			set
			{
				SetInt("bc", value);
			}
		}

		public int BattleLevel
		{
			get
			{
				return GetInt("bl");
			}
			set
			{
				SetInt("bl", value);
			}
		}

		public ThemeWelcomeBackDaily(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
