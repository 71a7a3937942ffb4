/*
 * Small list helpers that build a list from arguments and treat a null collection as empty.
 */
using System.Collections.Generic;

namespace ETHotfix
{
	public static class ListObjectHelper
	{
		public static List<T> InitList<T>(params T[] items)
		{
			return new List<T>(items);
		}

		public static bool IsNullOrEmpty<T>(this ICollection<T> list)
		{
			return list == null || list.Count == 0;
		}
	}
}
