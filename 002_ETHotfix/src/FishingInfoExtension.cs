/*
 * Keeps per-player fishing state: junk-fish rolls, level experience, idle bait production and
 * daily bait purchase limits. Balance turns elapsed time into settled seconds capped by the bait
 * limit of the current level. FishingUpdate converts those seconds into bait, and BaitClear then
 * zeroes the accumulated value. UpdateDaily resets the daily counters before the settlement.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 钓鱼信息扩展
    /// </summary>
    public static class FishingInfoExtension
    {
        #region 随机垃圾鱼
        /// <summary>
        /// 进行垃圾鱼随机，只随机一次，避免玩家退出刷新结果；
        /// 引导到第3次时固定产出垃圾鱼，之后连续2次产出后不再产出
        /// </summary>
        public static bool RollFishingJunk(this FishingInfo self)
        {
            if (!VER.EnableFishJunk)
                return false;

            bool result;//进行随机等待出结果
            // The guide counter is treated as at least 1: calls at progress 1 and 2 give no junk,
            // progress 3 forces junk and jumps to 4, and later calls roll by rod level.
            int progress = Math.Max(1, self.JunkGuideProgress);
            if (progress < 3)
            {//新手前几次不产垃圾鱼
                self.JunkGuideProgress = progress + 1;
                result = false;
            }
            else if (progress == 3)
            {//第三次产生垃圾鱼
                self.JunkGuideProgress = 4;
                result = true;
            }
            else if (self.ConsecutiveJunkCount >= 2)
            {
                result = false;
            }
            else
            {
                result = FishRateConfigCategory.Instance.RollJunk(self.FishingRodLevel);
            }
            //连续计数
            self.ConsecutiveJunkCount = result ? Math.Min(2, self.ConsecutiveJunkCount + 1) : 0;
            return result;
        }
        #endregion

        #region 钓鱼等级经验
        /// <summary>
        /// 提供钓鱼经验,返回新增钓鱼等级
        /// </summary>
        public static int AddExp(this FishingInfo self, int exp)
        {
            int lvDelta = 0;
            FishLevelConfig config = FishLevelConfigCategory.Instance.GetConfig(self.FishingLevel);
            // Experience is stored scaled by 1000, and it is added even at max level.
            self.FishingExp += exp * 1000;

            if (self.FishingLevel >= FishLevelConfigCategory.Instance.MaxId)//已经最顶级就不该有经验了
            {
                return lvDelta;
            }
            // 满级则不再增加经验
            do
            {
                if (self.FishingExp < config.Exp)
                    break;
                lvDelta++;
                self.FishingLevel++;
                self.FishingExp -= config.Exp;
            } while (self.FishingLevel < FishLevelConfigCategory.Instance.Count);
            return lvDelta;
        }
        #endregion

        #region 钓鱼饵信息
        /// <summary>
        /// 钓鱼饵清除
        /// </summary>
        public static void BaitClear(this Role self, bool resetTime = false)
        {
            FishingInfo info = self.FishingInfo;
            if (resetTime)
                info.BalanceTime = 0;
            info.BalanceValue = 0;
            self.Player.UpdateFishingPush();
        }
        /// <summary>
        /// 模拟空闲钓鱼更新程序
        /// </summary>
        public static void FishingUpdate(this FishingInfo self, int second)
        {
            var factory = self.UpdateProduct(self.Progress, second);
            // 获取最大量钓鱼饵
            FishLevelConfig config = FishLevelConfigCategory.Instance.Get(self.FishingLevel);
            int num = self.Domain.GetItemNum((int)ItemConfigId.FishingBait);
            // Bait is capped so held plus new does not exceed BaitCount. Example: BaitCount 10, 8
            // held, 5 produced gives 2.
            int times = (factory.Times + num) > config.BaitCount ? (config.BaitCount - num) : factory.Times;
            if (times <= 0)
            {
                // With no room for bait, the partial interval is discarded.
                self.Progress = 0;
            }
            else
            {
                self.Progress = factory.Progress;
                self.Domain.GiveBonus((int)ItemConfigId.FishingBait, times, "钓鱼免费鱼饵", 1, 0);
            }
            // Clears the accumulated value so the same seconds are not granted again.
            self.Domain.BaitClear();
        }
        private static TimeProduct UpdateProduct(this FishingInfo self, int initial, int pass)
        {
            // One bait per 7200 seconds.
            TimeProduct product = new TimeProduct(2 * 3600, 1, initial);
            product.Update(pass);
            return product;
        }

        /// <summary>
        /// 购买的次数
        /// </summary>
        public static int GetBaitBuyCount(this FishingInfo self)
        {
            FishLevelConfig config = FishLevelConfigCategory.Instance.GetConfig(self.FishingLevel);
            if (config == null)
                return 0;
            // Remaining purchases today; no config for the level gives 0.
            return config.DailyBuy - self.BaitBuyCount;
        }

        /// <summary>
        /// 单次购买的代价
        /// </summary>
        public static int GetBaitCost(this FishingInfo self)
        {
            FishLevelConfig config = FishLevelConfigCategory.Instance.GetConfig(self.FishingLevel);
            if (config == null)
                return 0;
            return config.CostDiamond;
        }
        #endregion

        /// <summary>
        /// 零时更新状态[补充空闲钓鱼]
        /// </summary>
        public static void UpdateDaily(this FishingInfo self)
        {
            // BalanceValue is zeroed before Balance runs, so only time since BalanceTime is
            // settled.
            self.BaitBuyCount = 0;
            self.FreeBait = 0;
            self.BalanceValue = 0;
            if (self.Domain.IsUnlock(FunctionUnlockId.BAIT_BUY))
            {
                int second = self.Balance(true);
                if (second > 0)
                    self.FishingUpdate(second);
            }
        }

        /// <summary> 结算并取得累积秒[未结算返回0] </summary>
        public static int Balance(this FishingInfo self, bool update = false)
        {
            int now = DateMgr.Game.Now;
            var factory = new TimeFactory(self.BalanceValue, self.BalanceTime, true);
            if (now < factory.Time)
            {
                if (update)
                    self.BalanceTime = now;
                return 0;
            }
            // The cap equals BaitCount intervals of 7200 seconds. Example: BaitCount 5 gives
            // 36000.
            int max = FishLevelConfigCategory.Instance.Get(self.FishingLevel).BaitCount * 2 * 3600;
            int second = factory.Balance(7200, 7200, max, now);
            if (update)
            {
                if (second > 0)
                {
                    self.BalanceTime = factory.Time;
                    self.BalanceValue = factory.Value;
                }
                else if (factory.Time != self.BalanceTime)
                    self.BalanceTime = factory.Time;
            }
            self.Domain.Player.UpdateFishingPush();
            return second;
        }

        /// <summary> 是否已点击小红点 </summary>
        public static bool IsTaskBonused(this FishingInfo self, int no)
        {
            return FishingInfo.TaskBonusFlag.Check(self, no);
        }

        /// <summary> 设置已点击小红点 </summary>
        public static void SetTaskBonused(this FishingInfo self, int no)
        {
            FishingInfo.TaskBonusFlag.Set(self, no, true);
        }
    }
}
