/*
 * Runs a first-charge activity variant that pays a whole task group per claim and, for group 4,
 * adds a dress reward chosen by the player. A charge event handler, registered on init and removed
 * on dispose, records the day each tier of CommonConfig.FirstChargeGroup is reached. A claim
 * validates the group and gathers the finished run of unclaimed tasks. AppendDressReward then adds
 * the group-4 reward or rejects the claim. Only after that are the tasks marked claimed and the
 * chosen dress and mode stored, so a rejected dress choice leaves every task unmarked.
 */
using System.Collections.Generic;
using ETModel;
namespace ETHotfix
{
    public class Activity_FirstChargeJp : Activity_Common
    {
        protected override void OnInitialized()
        {
            Game.EventSystem.Register<Role, int>(GameEventId.ON_CHARGED, OnRecordCharged);
        }

        protected override void OnDispose()
        {
            Game.EventSystem.UnRegister(GameEventId.ON_CHARGED, (System.Action<Role, int>)OnRecordCharged);
        }

        public override string DoBonusTaskAll(Role role, int group)
        {
            // The dress id passed is 0. For group 4, this fails with NoBonus unless the role owns
            // every skin or 0 is in the skin list.
            return DoBonusTaskAll(role, group, 0);
        }

        /// <summary>
        /// 首充领取（兼容整组领取+服装选择）
        /// </summary>
        /// <param name="role">玩家</param>
        /// <param name="group">组号</param>
        /// <param name="dressId">第四组选择的服装ID（group=4有效）</param>
        /// <returns></returns>
        public string DoBonusTaskAll(Role role, int group, int dressId)
        {
            ActivityFirstChargeJp activity = role.GetActivity<ActivityFirstChargeJp>(ID);
            // Unlike the plain first-charge handler, this one also requires the activity to be
            // open.
            if (activity == null || !activity.IsOpening(true))
            {
                return Activity.Message.Expired;
            }

            ActivityTaskConfigCategory category = activity.GetTaskCategory();
            // A group that is not in the task category is reported as NotFinish rather than
            // Expired.
            if (!category.GetGroupTasks().ContainsKey(group))
            {
                return Activity.Message.NotFinish;
            }

            // 直接获取整组上下限
            var bounds = category.GetBounds(group);
            int lower = bounds.Item1;
            int upper = bounds.Item2;

            // 找到组内第一个未领取的任务位
            int index = Activity.TaskBonusFlag.FirstFalse(activity, upper, lower);
            if (index > upper)
            {
                return null; // 整组已领
            }

            // 组内前置任务未完成
            if (!activity.IsTaskFinish(index))
            {
                return Activity.Message.NotFinish;
            }

            // 批量领取所有已完成未领取的任务
            var bonus = BonusInfos.Create();
            var bonusedIds = new List<int>();

            // Ids are collected here instead of being marked, so marking can wait until the dress
            // step has succeeded.
            for (int i = index; i <= upper && activity.IsTaskFinish(i); i++)
            {
                var config = category.Get(i);
                bonus.Add(config.GetBonusInfos());
                bonusedIds.Add(i);
            }

            // 独立方法处理【第4组 服装奖励】
            int reward = 0;
            int mode = 0;
            if (group == 4)
            {
                var err = AppendDressReward(role, bonus, dressId, out reward, out mode);
                // Returning here, before any SetTaskBonused, leaves the whole group claimable
                // again.
                if (err != null) return err;
            }

            // 标记所有任务已领取
            foreach (int id in bonusedIds)
            {
                activity.SetTaskBonused(id);
                LogTask(role, activity, id, false);
            }

            if (group == 4)
            {
                // When every skin was owned, mode is 2 and the stored dress id is 0.
                activity.SelectedDressId = reward;
                activity.SkinRewardMode = mode;
            }

            role.GiveBonus(bonus.Export(), Name);
            return null;
        }

        /// <summary>
        /// 第4组专属：福利块 领取处理
        /// </summary>
        private string AppendDressReward(Role role, BonusInfos infos, int dressId, out int selectedDressId, out int rewardMode)
        {
            selectedDressId = 0;
            rewardMode = 0;

            // Every listed skin must have a dress config; a single missing one rejects the claim.
            int[] skins = CommonConfig.FirstChargeJpSkin;
            if (skins == null || skins.Length == 0)
            {
                return Activity.Message.NoBonus;
            }

            bool allHave = true;
            UnitDressConfig firstDress = null;
            UnitDressConfig selectDress = null;

            foreach (var sid in skins)
            {
                var dressConfig = UnitDressConfigCategory.Instance.Get(sid);
                if (dressConfig == null) return Activity.Message.NoBonus;

                if (firstDress == null)
                    firstDress = dressConfig;

                // allHave stays true only if the role owns every listed dress.
                allHave &= role.Profile.GetHaveDress(dressConfig.SaveKey);

                if (sid == dressId)
                    selectDress = dressConfig;
            }

            // 全都有 → 发宝石
            if (allHave)
            {
                // The entry uses 1173 with the price of the first listed skin as its count.
                infos.AddToClass(1173, firstDress.Price, 0);
                rewardMode = 2;
                return null;
            }

            // 没全有 → 允许选择
            if (selectDress == null)
            {
                // Reached when dressId is not among the listed skins.
                return Activity.Message.NoBonus;
            }

            // A chosen dress the role already owns is refused, even when other skins are still
            // missing.
            if (role.Profile.GetHaveDress(selectDress.SaveKey))
            {
                return Activity.Message.Bonused;
            }

            infos.AddToClass(dressId, 1, 0);
            selectedDressId = dressId;
            rewardMode = 1;

            return null;
        }

        /// <summary>
        /// 充值记录（首充档位判断）
        /// </summary>
        private void OnRecordCharged(Role role, int amount)
        {
            ActivityFirstChargeJp activity = role.GetActivity<ActivityFirstChargeJp>(ID);
            if (activity == null || !activity.IsOpening(true)) return;

            long charged = role.Charge.GetChargedScore();
            int[] firstChargeGroup = CommonConfig.FirstChargeGroup;

            // This uses the same tier rule as the plain first-charge handler: skip tiers that are
            // recorded or not positive, and stop at the first tier whose score is not reached.
            for (int i = 2; i < firstChargeGroup.Length; i++)
            {
                int day = activity.GetChargeDay(i);
                if (day <= 0 && firstChargeGroup[i] > 0)
                {
                    var cfg = ChargeConfigCategory.Instance.Get(CommonConfig.FirstChargeGroup[i]);
                    int limit = cfg.GetChargedScore();

                    if (charged < limit) break;

                    activity.SetChargeDay(i, role.Daily.Day);
                }
            }
        }
    }
}
