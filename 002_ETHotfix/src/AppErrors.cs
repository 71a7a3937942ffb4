/*
 * Error codes for theme activity replies, where each constant's value is its own name, so a code
 * and its text always match.
 */
namespace ETHotfix
{
	/// <summary>
	/// 战区主题活动应答的错误码（值即其名称）
	/// </summary>
	public static class AppErrors
	{
		public const string Activity_Expired = nameof(Activity_Expired);
		public const string Activity_NoOpen = nameof(Activity_NoOpen);
		public const string Data_Expired = nameof(Data_Expired);
		public const string Team_Query_Null = nameof(Team_Query_Null);
	}
}
