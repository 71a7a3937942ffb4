/*
 * Removes a quantity from one equipment stack found by iid. A missing item or a count larger than
 * the stack is ignored without logging. A stack that reaches zero is removed, and the cost is
 * logged.
 */
using ETModel;

namespace ETHotfix
{
    public static class EquipContainerExtension
    {
        /// <summary>
        /// 消费装备
        /// </summary>
        /// <param name="iid">唯一Id</param>
        /// <param name="count">数量</param>
        /// <param name="logFrom">日志来源</param>
        public static void CostEquip(this EquipContainer self, long iid, int count, string logFrom)
        {
            EquipEns ens = self.Get(iid);
            if (ens is null)
                return;

            if (ens.Amount < count)
                return;

            ens.Amount -= count;
            // The amount is read after subtracting, so the log gets what remains; for example, 5
            // minus 2 logs 3 with count 2.
            var amount = ens.Amount;
            if (ens.Amount == 0)
            {
                self.Remove(ens.Index);
            }

            LogUtil.LogEquip(self.Domain, ens, amount, count, logFrom, ChangeType.Cost);
        }
    }
}
