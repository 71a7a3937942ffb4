using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class CampWarAuctionLotConfigCategory : ACategory<CampWarAuctionLotConfig>
	{
		public static CampWarAuctionLotConfigCategory Instance;

		private readonly Dictionary<int, List<int>> m_LimitTypeLots = new Dictionary<int, List<int>>();

		public override void EndInit()
		{
			base.EndInit();
			m_LimitTypeLots.Clear();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				int limitType = dict[id].LimitType;
				if (!m_LimitTypeLots.TryGetValue(limitType, out var lots))
				{
					m_LimitTypeLots[limitType] = lots = new List<int>();
				}
				lots.Add(id);
			}
			Instance = this;
		}

		/// <summary>
		/// The lots sharing a bid limit type, in Id order (empty for none).
		/// </summary>
		public List<int> GetByLimitType(int limitType)
		{
			return m_LimitTypeLots.TryGetValue(limitType, out var lots) ? lots : new List<int>();
		}

		/// <summary>
		/// The lots a faction of this rank puts up (the row's Rank), in Id order.
		/// </summary>
		public List<CampWarAuctionLotConfig> GetByRank(int rank)
		{
			var lots = new List<CampWarAuctionLotConfig>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				if (dict[id].Rank == rank)
				{
					lots.Add(dict[id]);
				}
			}
			return lots;
		}
	}
}
