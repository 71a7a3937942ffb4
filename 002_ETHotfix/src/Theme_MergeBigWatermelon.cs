/*
 * Pays the watermelon merge levels that are claimable but unclaimed when the theme closes. It
 * merges all of their rewards by item id into one mail after marking each level claimed, scanning
 * level configs for type ids 1 to 3. It also supplies its own title for rank reward mails. A theme
 * of another type, or a type id with no level list, is skipped without error.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ThemeHandler(CType = (int)ThemeSubType.MergeBigWatermelon)]
    public class Theme_MergeBigWatermelon : Theme_RankHomoTask
    {
        /// <summary>
        /// These texts are localized once when the class is first used and reused afterwards.
        /// </summary>
        private static string Mail_MergeBigWatermelonTitle = Mail.Localize("Mail_MergeBigWatermelonTitle");
        private static string Mail_MergeBigWatermelonContent = Mail.Localize("Mail_MergeBigWatermelonContent");
        private static string Mail_MergeBigWatermelonRankTitle = Mail.Localize("Mail_MergeBigWatermelonRankTitle");

        /// <summary>
        /// [可选重写] 获取排行邮件标题
        /// </summary>
        protected override string GetRankMailTitle()
        {
            // Replaces the base rank mail title with this activity's own localized title.
            return Mail_MergeBigWatermelonRankTitle;
        }

        protected override void OnClose(Role role, Theme theme)
        {
            // The base close handling runs before the level payout.
            base.OnClose(role, theme);
            //关闭主题时，奖励已经完成但还未领取的奖励，则在活动结束时统一发放

            var bigWatermelon = theme as ThemeMergeBigWatermelon;
            // A theme of another type pays nothing.
            if (bigWatermelon == null)
            {
                return;
            }
            //由于需要将所有可领取的奖励合并成一条邮箱记录发送，所以需要暂存一下
            Dictionary<int, int> tempeItems = new Dictionary<int, int>();

            //这里循环各个类型的ID关卡配置
            for (int i = 1; i <= 3; i++)
            {
                int typeId = i;
                var levelList = MergeBigWatermelonLevelConfigCategory.Instance.GetConfigs(typeId);

                // A type id without a level list is skipped, and the remaining ids are still
                // scanned.
                if (levelList != null)
                {
                    for (int j = 0, num = levelList.Count; j < num; j++)
                    {
                        MergeBigWatermelonLevelConfig level = levelList[j];
                        //判断是否可以领取
                        bool canBonus = ThemeExtension.CheckCanBonus(bigWatermelon, level.Id);
                        // Only levels that CheckCanBonus accepts are paid and then marked claimed.
                        if (canBonus)
                        {
                            List<BonusInfo> awards = level.GetBonusInfos();
                            if (awards != null)
                            {
                                foreach (var item in awards)
                                {
                                    //先缓存一下，后续统一打包到邮件发送
                                    if (!tempeItems.ContainsKey(item.ClassId))
                                    {
                                        tempeItems.Add(item.ClassId, 0);
                                    }
                                    // Amounts for one item id add up across levels; 10 and 15 of
                                    // one item become a single entry of 25.
                                    tempeItems[item.ClassId] += item.Amount;
                                }
                            }
                            //标记为已领取
                            bigWatermelon.SetBonused(level.Id);
                        }
                    }
                }
            }

            //将所有奖励一次性打包到邮件中
            if (tempeItems.Count > 0)
            {
                // One attachment per distinct item id.
                List<BonusInfo> attachItems = new List<BonusInfo>();
                foreach (var item in tempeItems)
                {
                    attachItems.Add(BonusInfo.Build(item.Key, item.Value));
                }

                // Posted with the current game time, and only when at least one reward was
                // collected.
                Mail.Personal
                    .Create(Mail_MergeBigWatermelonTitle, Mail_MergeBigWatermelonContent, null)
                    .SetAttach(attachItems, "周年庆英雄叠叠乐")
                    .SetSendTime(DateMgr.Game.Now)
                    .Post(role.Guid);
            }
        }
    }
}
