using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The key of a stigma emblem (圣痕): ids of 100000 or more join the emblem's config id (main
	/// key) and its skill id (sub key) as main * 1000 + sub; smaller ids are a config id alone.
	/// </summary>
	public static class EmblemEnsExtension
	{
		private const int SubKeySpan = 1000;

		public static int BuildKey(int mainKey, int subKey)
		{
			return mainKey * SubKeySpan + subKey;
		}

		public static int GetMainKey(long key)
		{
			return (int)(key / SubKeySpan);
		}

		public static int GetSubKey(long key)
		{
			return (int)(key % SubKeySpan);
		}
	}
}
