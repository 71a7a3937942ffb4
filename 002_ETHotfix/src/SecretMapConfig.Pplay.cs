using ETModel;

namespace ETHotfix
{
	public partial class SecretMapConfig
	{
		/// <summary>
		/// Whether the player holds what the case takes (as CMD_SECRETMAP_CASE takes it): one of each
		/// of NeedItems (Mat), or the counts of NeedItems' (item, count) pairs (MultiMat).
		/// </summary>
		public bool GetCaseSatisfy(Player player)
		{
			switch ((SecretMapCaseType)SubType)
			{
				case SecretMapCaseType.Mat:
					for (int i = 0; i < NeedItems.Length; i++)
					{
						if (player.GetItemNum(NeedItems[i]) < 1)
							return false;
					}
					break;
				case SecretMapCaseType.MultiMat:
					for (int i = 0; i + 1 < NeedItems.Length; i += 2)
					{
						if (player.GetItemNum(NeedItems[i]) < NeedItems[i + 1])
							return false;
					}
					break;
			}
			return true;
		}
	}
}
