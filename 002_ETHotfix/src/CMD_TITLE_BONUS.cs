/*
 * Promotes the role's title level once the promotion tasks are finished. It grants the current
 * level's rewards, raises the level, applies the unlock and slot unlock, refreshes title
 * attributes, and returns the granted bonus.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TITLE_BONUS : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.CMD_TITLE_BONUS;

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if(!TitleLevelTaskConfigCategory.HasPromotion(role.Player))
                return ResponseUtil.CommonError("Title_Task_NoFinish");
            // The config is read before the increment, so the rewards and unlocks are those of the
            // level being left. For example, level 3 pays out level 3's config and then becomes
            // level 4.
            var config = TitleLevelConfigCategory.Instance.Get(role.Figure.TitleLevel);
            // 发放
            role.GiveBonus(config.GetChannelBonusInfos(), "头衔升级", 1);
            // 升级
            role.Figure.TitleLevel++; 
            // 解锁
            if (config.Unlock > 0)
                role.DoUnlock(config.Unlock);
            // 槽位解锁
            var slot = config.AnimId;
            // A slot of 0 means no slot is attached. A slot that is already unlocked is not set
            // again.
            if (slot != 0 && !role.Profile.IsSlotUnlock(slot))
            {
                PlayerProfileSystem.SetSlotUnlock(role, UnitSlotConfigCategory.Instance.Get(slot), true);
                PlayerProfileSystem.CheckSlotUnlock(role.Profile);
            }
            // 助力属性
            role.CultivateData.RefreshTitleLevelAttr();
            // 数据通知
            role.AddExtraMessage(11, 45);

            // ExportBonus gathers what GiveBonus added during this request.
            var exp = role.ExportBonus();
            DData ret = new DData();
            ret.Set("bonus", exp);

            return ret;
        }
    }
}
