using System;
using ETModel;

namespace ETHotfix
{
    public static class LegionBargainInfoExtension
    {
        /// <summary>
        /// 砍价: how much one bargain takes off the gift's price. Guessed: up to twice the even share
        /// of twenty bargains between the price and the lowest price, never below the lowest price.
        /// </summary>
        public static int GetBargain(this LegionBargainInfo self)
        {
            var config = LegionBargainConfigCategory.Instance.Get(self.GiftId);
            if (config == null) return 0;

            int room = self.BuyCost - config.LimitedPrice;
            if (room <= 0) return 0;

            int most = Math.Max(1, (config.Price - config.LimitedPrice) * 2 / 20);
            return Math.Min(room, RandomX.I.Select(1, most));
        }
    }
}
