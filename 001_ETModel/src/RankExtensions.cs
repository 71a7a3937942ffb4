/*
 * Extension method callable even on a null RankMember reference, since extension calls pass a null
 * receiver without throwing.
 */
using System.Runtime.CompilerServices;

namespace ETModel
{
	public static class RankExtensions
	{
		/// <summary>
		/// 判断排行榜项是否未上榜。
		/// 标准：为空或 Rank ⩽ 0。
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNull(this RankMember member)
		{
			return member == null || member.Rank <= 0;
		}
	}
}
