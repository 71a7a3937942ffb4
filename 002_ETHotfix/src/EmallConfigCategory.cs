/*
 * Builds two lookups over all loaded shop configs after the base category has loaded them: one by
 * product id and one grouping configs by their limit Type. GetProduct returns null for an unknown
 * id.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class EmallConfigCategory : ACategory<EmallConfig>
    {
        protected Dictionary<string, EmallConfig> m_Products;
        protected Dictionary<int, List<EmallConfig>> m_Type2Config;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Products = new Dictionary<string, EmallConfig>();
            m_Type2Config = new Dictionary<int, List<EmallConfig>>();
            foreach(var c in dict.Values)
            {
                // Dictionary.Add throws on a duplicate or null ProductId, so every row needs its
                // own non-null product id or initialization fails.
                m_Products.Add(c.ProductId, c);
                // Creates the list the first time a Type is seen and assigns it through the out
                // variable in the same statement.
                if (!m_Type2Config.TryGetValue(c.Type, out var list)) m_Type2Config.Add(c.Type, list = new List<EmallConfig>());
                list.Add(c);
            }
        }

        public EmallConfig GetProduct(string productId)
        {
            if (m_Products.TryGetValue(productId, out EmallConfig config))
                return config;
            return null;
        }
    }
}
