/*
 * Gathers (item id, rate) pairs as DData rows keyed "id" and "rate", and exposes them through
 * Datas as IGroupData.
 */
using System.Collections.Generic;

namespace ETHotfix
{
    public class FishRateGroup : ETModel.IGroupData<ETModel.DData>
    {
        public int Id { get; private set; }
        public List<ETModel.DData> Datas => m_Datas;

        public static FishRateGroup Create(int id, int quality)
        {
            var rate = new FishRateGroup();
            rate.Id = id;
            return rate;
        }

        public void Add(int itemId, string rate)
        {
            // The rate is stored as the string passed in, without parsing.
            m_Datas.Add(new ETModel.DData("id", itemId, "rate", rate));
        }

        private List<ETModel.DData> m_Datas = new List<ETModel.DData>();
    }
}
