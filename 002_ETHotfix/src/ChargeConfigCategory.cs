using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// The purchase products, found by their local product id, or by the product id of the other
	/// store (KO, in its remote form, as ChargeConfig.ToRemoteProduct gives it).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ChargeConfigCategory : ACategory<ChargeConfig>
	{
		public static ChargeConfigCategory Instance;

		Dictionary<string, ChargeConfig> m_Products = new Dictionary<string, ChargeConfig>();

		Dictionary<string, ChargeConfig> m_OtherProducts = new Dictionary<string, ChargeConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Products = new Dictionary<string, ChargeConfig>();
			m_OtherProducts = new Dictionary<string, ChargeConfig>();
			foreach (ChargeConfig config in dict.Values)
			{
				m_Products[config.ProductId] = config;
				if (!string.IsNullOrEmpty(config.KO))
				{
					m_OtherProducts[config.KO] = config;
				}
			}
		}

		/// <summary>
		/// Null for a product no row holds.
		/// </summary>
		public ChargeConfig GetProduct(string product)
		{
			return product != null && m_Products.TryGetValue(product, out ChargeConfig config) ? config : null;
		}

		public ChargeConfig GetOtherProduct(string product)
		{
			return product != null && m_OtherProducts.TryGetValue(ChargeConfig.ToLocalProduct(product), out ChargeConfig config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
