/*
 * Changes the pass time of one skill on a target unit, which moves that skill's cooldown progress,
 * as a behaviour-tree data node. Execute can first roll a chance. It then picks the skill by
 * SkillId, or falls back to the target's main skill, and derives an amount from Value, optionally
 * as a share of the skill's CoolTime and multiplied by the tree's target count. It then adds,
 * subtracts or sets that amount. While the skill is mid-release the change goes to "InitPassTime"
 * in its release data instead of resetting the time directly. It returns false only when the node
 * is unavailable, and every other early exit returns true.
 */
using System;
using NPBehave;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 改变技能冷却
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/改变冷却")]
    public class NPChangeCooldown : NPImpactData
    {
        /// <summary>
        /// The numeric values match the Popup options on Type, which is stored as a plain int and
        /// compared against these casts in Execute.
        /// </summary>
        public enum ChangeType
        {
            Add = 0,
            Reduce = 1,
            Set = 2,
        }

        /// <summary>
        /// Values outside 0 to 2 fall through the switch in Execute and change nothing.
        /// </summary>
        [Popup(new int[] { 0, 1, 2 }, "增加", "减少", "设置")]
        [CustomLabel("改变类型")]
        public int Type;

        /// <summary>
        /// 改变的值
        /// </summary>
        [CustomLabel("改变值")]
        public float Value;
        /// <summary>
        /// 触发概率
        /// </summary>
        [CustomLabel("触发概率")]
        public float Prop;
        /// <summary>
        /// 是百分比
        /// </summary>
        [CustomLabel("是否是百分比")]
        public bool IsPercent;
        /// <summary>
        /// 目标数量叠加
        /// </summary>
        [CustomLabel("乘以目标数量")]
        public bool IsTargetNum;
        /// <summary>
        /// 是否是释放者
        /// </summary>
        [CustomLabel("是否释放者触发")]
        public bool IsSelf;

        [CustomLabel("指定技能ID")]
        public int SkillId;

        protected override void OnInit()
        {
            // Copies the inspector flag into the inherited IsSelfTarget during initialisation,
            // before any Execute call.
            this.IsSelfTarget = this.IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // 是否可用
            if (UnAvailable)
            {
                return false;
            }
            // The draw is compared against Prop: the effect goes ahead only when the draw is below
            // Prop, and a Prop of zero or less skips the roll so the effect always applies.
            if (Prop > 0)
            {
                Fix64 random = battleField.BattleInfo.FightRandom.Next(Fix64.hundred, 10000);
                // 概率不成功
                if (random >= Fix64.New(Prop))
                {
                    return true;
                }
            }
            // Dead targets and units without a skill component are skipped as a success, so the
            // tree keeps running.
            if (target == null || target.IsDie || target.SkillComponent == null)
            {
                return true;
            }
            int targetNum = 1;
            if (IsTargetNum)
            {
                // With IsTargetNum the amount scales with the number of targets in the tree; for
                // example Value 2 with three targets changes pass time by 6.
                targetNum = this.RuntimeTree.GetTargetsNum();
                // 目标不存在怎么可能哦
                if (targetNum <= 0)
                {
                    return true;
                }
            }
            
            SkillData skillData;
            if (this.SkillId > 0)
            {
                // A positive SkillId selects that skill; otherwise the main skill is used. A
                // missing skill is treated as success below.
                skillData = target.SkillComponent.GetSkillData(this.SkillId);
            }
            else {
                skillData = target.SkillComponent.MainSkill;
            }

            if (skillData == null)
            {
                return true;
            }
            int skillId = skillData.SkillID;
            // Fetched before the switch because every branch writes to it while the skill is
            // releasing.
            DData releaseData = skillData.GetReleaseData(false);
            bool isRelease = skillData.IsRelease;
            if (SkillId <= 0 && isRelease)
            {
                // 非主技能不管
                if (target.SkillComponent?.MainSkill != skillData)
                {
                    return true;
                }
            }

            Fix64 value = Fix64.zero;
            if (IsPercent)
            {
                // In percent mode Value is a percentage of the cooldown: Value 20 on a CoolTime of
                // 10 gives 2, and with three targets 6.
                value = Fix64.New(Value / 100.0f) * skillData.CoolTime;
            }
            else
            {
                value = Fix64.New(Value);
            }
            // 目标数量
            value *= targetNum;
            switch (Type)
            {
                // Add increases PassTime, either deferred through the release data's
                // "InitPassTime" while releasing or applied at once through ResetTime.
                case (int)ChangeType.Add:
                    {
                        if(isRelease)
                        {
                            releaseData.AddFix64("InitPassTime", value);
                        }
                        else {
                            skillData.ResetTime(skillData.PassTime + value, true);
                        }
                    }
                    break;
                // Reduce subtracts the same amount, but does nothing at all while the skill's
                // IsLockCD is set.
                case (int)ChangeType.Reduce:
                    {
                        // 加速减cd减不掉。。
                        if (!skillData.IsLockCD)
                        {
                            if (isRelease)
                            {
                                releaseData.AddFix64("InitPassTime", -value);
                            }
                            else {
                                skillData.ResetTime(skillData.PassTime - value, true);
                            }
                        }
                    }
                    break;
                // Set replaces the pass time with the amount rather than adjusting it, using the
                // same releasing or not releasing split.
                case (int)ChangeType.Set:
                    {
                        if (isRelease)
                        {
                            releaseData.SetFix64("InitPassTime", value);
                        }
                        else {
                            skillData.ResetTime(value, true);
                        }
                    }
                    break;
            }
            // Nothing here is awaited; the completed task only satisfies the async signature.
            await ETTask.CompletedTask;
            return true;
        }
    }
}
