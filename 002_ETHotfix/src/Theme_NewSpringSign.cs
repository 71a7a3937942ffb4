/*
 * Handles a sign-in theme with two reward sets: daily sign rewards and step rewards keyed by a
 * condition value. When the theme closes, every reward that was earned but not claimed is marked
 * claimed, all amounts are merged per item class, and the result is mailed as one mail. While the
 * theme is open, a charge event grants one extra retroactive sign-in, gated by the IsAdd flag.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Theme(EThemeType.Theme_NewSpringSign)]
    public class Theme_NewSpringSign : Theme_Common
    {
        private static string Mail_NewSpringSignTitle = Mail.Localize("Mail_NewSpringSignTitle");
        private static string Mail_NewSpringContent = Mail.Localize("Mail_NewSpringContent");
        /// <summary>
        /// Runs base.OnClose first, then gathers leftover rewards; it does nothing more for themes
        /// that are not ThemeNewSpringSign.
        /// </summary>
        protected override void OnClose(Role role, Theme theme)
        {
            base.OnClose(role, theme);
            ThemeNewSpringSign themeNewSpringSign = theme as ThemeNewSpringSign;
            if (themeNewSpringSign != null)
            {
                // Maps item class to total amount across both reward sets. For example, a sign
                // reward of class 7 x2 plus a step reward of class 7 x3 become one attachment of
                // class 7 x5.
                Dictionary<int, int> itemDic = new Dictionary<int, int>();
                //发送活动签到奖励
                var list = themeNewSpringSign.GetCategory().Values;
                foreach (var config in list)
                {
                    // Configs are numbered from 1, while the daily reward check takes a zero-based
                    // index, hence the No - 1.
                    if (!themeNewSpringSign.IsBonused(config.No) && themeNewSpringSign.CheckDailyReward(config.No - 1))
                    {
                        themeNewSpringSign.SetBonused(config.No);
                        var bonusInfos = config.GetBonusInfos();
                        if (bonusInfos != null && bonusInfos.Count > 0)
                        {
                            foreach (var bonusInfo in bonusInfos)
                            {
                                if (!itemDic.ContainsKey(bonusInfo.ClassId))
                                {
                                    itemDic.Add(bonusInfo.ClassId, 0);
                                }
                                itemDic[bonusInfo.ClassId] += bonusInfo.Amount;
                            }
                        }
                    }
                }
                //发送活动领奖中心奖励
                var themesConfig = ThemesConfigCategory.Instance.Get(theme.ID);
                if (themesConfig != null)
                {
                    var stepList = themesConfig.GetCategory2<ThemeConfigCategory>().Values;
                    if (stepList != null && stepList.Count > 0)
                    {
                        foreach (var config in stepList)
                        {
                            // Step claims are stored by Cond through StepValue instead of by
                            // config number; a step is paid only when CheckStepReward passes for
                            // that Cond.
                            if (!ThemeNewSpringSign.StepValue.Check(theme, config.Cond) && themeNewSpringSign.CheckStepReward(config.Cond))
                            {
                                ThemeNewSpringSign.StepValue.Set(theme, config.Cond, true);
                                var bonusInfos = config.GetBonusInfos();
                                if (bonusInfos != null && bonusInfos.Count > 0)
                                {
                                    foreach (var bonusInfo in bonusInfos)
                                    {
                                        if (!itemDic.ContainsKey(bonusInfo.ClassId))
                                        {
                                            itemDic.Add(bonusInfo.ClassId, 0);
                                        }
                                        itemDic[bonusInfo.ClassId] += bonusInfo.Amount;
                                    }
                                }
                            }
                        }
                    }
                }
                // No mail is sent when nothing was left to claim.
                if (itemDic.Count > 0)
                {
                    List<BonusInfo> infos = new List<BonusInfo>();
                    foreach (var item in itemDic)
                    {
                        infos.Add(BonusInfo.Build(item.Key, item.Value));
                    }
                    MailComponentSystem.Post(
                        Mail.Personal.Create(Mail_NewSpringSignTitle, Mail_NewSpringContent).SetAttach(infos, "GM")
                            .SetSendTime(DateMgr.Game.Now), role.Guid);
                }
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // OnDispose unregisters this handler, so a registration is held only between
            // initialization and disposal.
            Game.EventSystem.Register<Role, int>(EventIdLite.Role_RecordCharged, RoleRecordCharged);
        }
        protected override void OnDispose()
        {
            base.OnDispose();
            // The cast gives UnRegister the same Action<Role, int> delegate type that Register
            // used.
            Game.EventSystem.UnRegister(EventIdLite.Role_RecordCharged, (Action<Role, int>)RoleRecordCharged);
        }
        /// <summary>
        /// Adds one Retroactive while the theme is open; IsAdd blocks further increments for as
        /// long as it stays true, however many charges follow.
        /// </summary>
        private void RoleRecordCharged(Role role, int amount)
        {
            Theme theme = role.GetTheme(ID);
            if (theme == null)
            {
                return;
            }
            ThemeNewSpringSign themeNewSpringSign = theme as ThemeNewSpringSign;
            if (themeNewSpringSign != null && themeNewSpringSign.IsOpening() && !themeNewSpringSign.IsAdd)
            {
                themeNewSpringSign.IsAdd = true;
                themeNewSpringSign.Retroactive = themeNewSpringSign.Retroactive + 1;
            }
        }
    }
}
