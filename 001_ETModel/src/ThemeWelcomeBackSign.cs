/*
 * Welcome-back theme that declares a static bit-flag value over key 0k, declared the same way as
 * in ThemeWelcomeBackDaily.
 */
namespace ETModel
{
	public class ThemeWelcomeBackSign : ThemeWelcomeBackBase
	{
		public static readonly BitFlagValue32 LogInFlag = new BitFlagValue32("0k", 1);
		public ThemeWelcomeBackSign(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
