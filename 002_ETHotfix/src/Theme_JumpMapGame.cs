/*
 * On close, pays the jump map levels that are claimable but not yet claimed. It scans the level
 * configs for type ids 1 to 3 and merges the rewards of every claimable level by item id. It marks
 * those levels claimed and posts one combined mail to the role.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ThemeHandler(CType = (int)ThemeSubType.JumpMapGame)]
    public class Theme_JumpMapGame : Theme_RankHomoTask
    {
        /// <summary>
        /// Localized once when the class is first used and shared by every mail.
        /// </summary>
        private static string Mail_JumpMapGameTitle = Mail.Localize("Mail_JumpMapGameTitle");
        private static string Mail_JumpMapGameContent = Mail.Localize("Mail_JumpMapGameContent");
        protected override void OnClose(Role role, Theme theme)
        {
            // The base close handling runs before the level payout.
            base.OnClose(role, theme);
            //关闭主题时，奖励已经完成但还未领取的奖励，则在活动结束时统一发放

            var jumpMapGame = theme as ThemeJumpMapGame;

            //由于需要将所有可领取的奖励合并成一条邮箱记录发送，所以需要暂存一下
            Dictionary<int, int> tempeItems = new Dictionary<int, int>();

            //这里循环各个类型的ID关卡配置
            for (int i = 1; i <= 3; i++)
            {
                int typeId = i;
                // Levels are grouped per type id.
                var levelList = JumpMapGameLevelConfigCategory.Instance.GetConfigs(typeId);

                for (int j = 0, num = levelList.Count; j < num; j++)
                {
                    JumpMapGameLevelConfig level = levelList[j];
                    //判断是否可以领取
                    bool canBonus = ThemeExtension.CheckCanBonus(jumpMapGame, level.Id);
                    // Only levels that CheckCanBonus accepts are paid and marked claimed.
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
                                // Rewards with the same item id add up; 2 and 4 of one item become
                                // one entry of 6.
                                tempeItems[item.ClassId] += item.Amount;
                            }
                        }
                        //标记为已领取
                        jumpMapGame.SetBonused(level.Id);
                    }
                }
            }

            //将所有奖励一次性打包到邮件中
            if (tempeItems.Count > 0)
            {
                // Builds one attachment per distinct item id.
                List<BonusInfo> attachItems = new List<BonusInfo>();
                foreach (var item in tempeItems)
                {
                    attachItems.Add(BonusInfo.Build(item.Key, item.Value));
                }

                // Posted with the current game time only when some reward was owed.
                Mail.Personal
                    .Create(Mail_JumpMapGameTitle, Mail_JumpMapGameContent, null)
                    .SetAttach(attachItems, "美味2048")
                    .SetSendTime(DateMgr.Game.Now)
                    .Post(role.Guid);
            }
        }
    }
}
