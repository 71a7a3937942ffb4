/*
 * Gives a hero equipment entry bag data: a copy of its read-only data with num set to 1.
 */
using ETModel;

namespace ETHotfix
{
    public static class HeroEquipEnsExtension
    {
        public static DData GetBagData(this HeroEquipEns self)
        {
            var ddata = new DData(self.GetReadOnlyData());
            ddata.SetInt("num", 1);//可以合并
            return ddata;
        }
    }
}
