using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 骰子积分商店: the goods the day's score shop is drawn from (CMD_DICEMAP_GET_SCORE_SHOP).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DiceMapScoreShopConfigCategory : ACategory<DiceMapScoreShopConfig>
	{
		public static DiceMapScoreShopConfigCategory Instance;

		// 每日商品数（推测）：the rule shows in no file
		private const int ShopCount = 6;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The day's goods: ShopCount rows drawn by their Weight, each once (all rows when there are fewer).
		/// </summary>
		public List<int> GetRandomScoreShop()
		{
			List<DiceMapScoreShopConfig> rows = new List<DiceMapScoreShopConfig>(dict.Values);
			List<int> result = new List<int>();
			while (result.Count < ShopCount && rows.Count > 0)
			{
				List<int> weights = rows.ConvertAll(row => row.Weight > 0 ? row.Weight : 1);
				int index = RandomX.I.Select(weights);
				result.Add(rows[index].Id);
				rows.RemoveAt(index);
			}
			return result;
		}
	}

	public class DiceMapScoreShopConfig : IConfig
	{
		protected int m_Weight;
		// 权重（列名推测）
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public DiceMapScoreShopConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
