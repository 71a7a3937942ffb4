using System;

namespace ETHotfix
{
	public static class CompareUtil
	{
		/// <summary>
		/// Whether the flags share a bit, e.g. Is(type, ItemType.Gem | ItemType.PetSkill) holds for
		/// either of the two.
		/// </summary>
		public static bool Is<T>(T value, T flags) where T : struct, Enum
		{
			return (Convert.ToInt64(value) & Convert.ToInt64(flags)) != 0;
		}
	}
}
