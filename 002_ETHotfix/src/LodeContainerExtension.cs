using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 矿脉: which lodes a role has open and the day's reset of their receipts.
    /// </summary>
    public static class LodeContainerExtension
    {
        /// <summary>
        /// 检查可用矿洞: once the lode module (unlock kind 1) is open, every lode whose Power the
        /// role's highest power reaches opens.
        /// </summary>
        public static void TryUnlockLode(this LodeContainer self)
        {
            Role role = self.Domain;
            if (!role.IsUnlock(1))
            {
                return;
            }
            long power = role.Figure.MaxPower;
            foreach (LodesConfig config in LodesConfigCategory.Instance.Values)
            {
                if (config.Power <= power && self.Get(config.Id) == null)
                {
                    self.New(config.Id.ToString(), new DData());
                }
            }
        }

        /// <summary>
        /// The day's free and paid receipts of every lode start over.
        /// </summary>
        public static void UpdateDaily(this LodeContainer self)
        {
            foreach (DEntity entity in self.Values)
            {
                LodeEns lode = (LodeEns)entity;
                lode.FreeReceiveCount = 0;
                lode.PayReceiveCount = 0;
            }
        }
    }
}
