/*
 * Makes a unit cast another skill, identified by SkillId, as a node effect. Execute first rolls
 * Prop, then picks the skill owner by CustomTarget and looks the skill up in that owner's
 * SkillComponent. With no lock target, the skill is released at once, at its default place or at a
 * position chosen by CustomSkillPos. With a lock target, a new release id is created, its release
 * data gets the target and Position, and the skill's Deployer deploys it. Only UnAvailable makes
 * the node return false.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 释放技能
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/释放技能")]
    public class NPReleaseSkill : NPImpactData
    {
        [CustomLabel("技能ID")]
        public int SkillId;
        /// <summary>
        /// Shown in the editor only when CustomTarget is 5, the one case that reads it.
        /// </summary>
        [Conditional("GetIsSpecify", BoolTest.ShowIfTrue)]
        [CustomLabel("指定目标ID")]
        public int SpecifyId;
        [Popup(new int[] { 0, 1, 4, 5, 2, 3, 6 }, new string[] { "默认位置", "自己位置", "自己头顶位置", "自己中心位置", "当前目标位置", "锁定目标位置", "技能释放位置" })]
        [CustomLabel("技能释放位置")]
        public int CustomSkillPos;
        [Popup(new int[] { 0, 1, 2, 3, 4, 5 }, new string[] { "无", "自己", "目标", "技能来源单位", "召唤者", "召唤者目标" })]
        [CustomLabel("技能锁定目标")]
        public int CustomSkillTarget;
        [CustomLabel("概率")]
        public float Prop;
        [CustomLabel("拥有单位可死亡")]
        public bool ContainDead;
        [CustomLabel("是否释放者")]
        public bool IsSelf;
        [Popup(new int[] { 1, 2, 3, 4, 5 }, new string[] { "自己", "目标", "技能来源单位", "召唤者", "指定目标队伍中单位" })]
        [CustomLabel("技能拥有单位")]
        public int CustomTarget = 2;
        public bool GetIsSpecify
        {
            get
            {
                return CustomTarget == 5;
            }
        }
        protected override void OnInit()
        {
            // The node counts as self-targeted when IsSelf is set, or when both the owner and the
            // lock target are the node's own unit.
            IsSelfTarget = IsSelf || (CustomTarget == 1 && CustomSkillTarget == 1);
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A SkillId of 0 or less makes the node a no-op that still succeeds.
            if (SkillId <= 0) { return true; }
            if (UnAvailable) { return false; }
            // The roll applies only when Prop is strictly between 0 and 100; a Prop of 0 or below,
            // or 100 and above, always casts. Within that range, the node skips casting when the
            // drawn value is at or above Prop.
            if (Prop > 0 && Prop < 100)
            {
                Fix64 k = Prop;
                Fix64 rate = battleField.BattleInfo.FightRandom.Next(Fix64.hundred, 10000);
                if (rate >= k)
                {
                    return true;
                }
            }
            var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            Fix3 pos = releaseData.Query<Fix3>("Position");
            SubUnit skillOwner = target;
            // Value 2 and unlisted values keep the incoming target as owner. Value 3 reads
            // FromUnitId from the skill's release data, 4 takes the summoner of a summoned target,
            // and 5 takes the team member whose unit id equals SpecifyId.
            switch (CustomTarget)
            {
                case 1:
                    skillOwner = runtimeTree.SubUnit;
                    break;
                case 3:
                    skillOwner = battleField.BattleUnit.Get(skillData.GetReleaseData().QueryLong("FromUnitId"));
                    break;
                case 4:
                    skillOwner = target.IsSummon ? battleField.BattleUnit.Get(target.MasterID) : null;
                    break;
                case 5:
                    skillOwner = target?.TeamData.GetSubUnitByUnitId(SpecifyId);
                    break;
            }
            // The node ends quietly, with no cast, if the owner is missing, is dead while
            // ContainDead is off, or has no skills. It also ends quietly below if the owner lacks
            // SkillId.
            if (skillOwner == null || (!ContainDead && skillOwner.IsDie) || skillOwner.SkillComponent == null) { return true; }
            //技能
            SkillData skill = skillOwner.SkillComponent.GetSkillData(SkillId);

            if (skill != null)
            {
                Fix3 p = GlobalConstant.DefaultFix3;
                if (CustomSkillTarget == 0)
                {
                    //释放位置
                    if (CustomSkillPos == 0)//释放技能默认位置
                    {
                        skill.ReleaseSkill();
                    }
                    else
                    {
                        // Value 3 is not handled here, so for it and any other unlisted value p
                        // keeps GlobalConstant.DefaultFix3.
                        switch (CustomSkillPos)
                        {
                            case 1: p = runtimeTree.SubUnit.Position; break;
                            case 4: p = runtimeTree.SubUnit.HeadPos; break;
                            case 5: p = runtimeTree.SubUnit.CenterPos; break;
                            case 2: p = target.Position; break;
                            case 6: p = pos; break;
                        }
                        skill.ReleaseSkill(p);
                    }
                }
                else
                {
                    SubUnit fromTarget = null;
                    switch (CustomSkillTarget)
                    {
                        case 1:
                            fromTarget = runtimeTree.SubUnit;
                            break;
                        case 2:
                            fromTarget = target;
                            break;
                        case 3:
                            fromTarget = battleField.BattleUnit.Get(skillData.GetReleaseData().QueryLong("FromUnitId"));
                            break;
                        case 4:
                            fromTarget = target.IsSummon ? battleField.BattleUnit.Get(target.MasterID) : null;
                            break;
                        case 5:
                            // Value 5 locks onto the enemy unit that FightComponent returns for
                            // the summoner of a summoned target. A null result ends the node below
                            // without casting.
                            fromTarget = target.IsSummon ? battleField.FightComponent.GetEnemyUnit(target.MasterID) : null;
                            break;
                    }
                    if (fromTarget == null)
                    {
                        return true;
                    }
                    switch (CustomSkillPos)
                    {
                        case 1:
                            p = runtimeTree.SubUnit.Position;
                            break;
                        case 4:
                            p = runtimeTree.SubUnit.HeadPos;
                            break;
                        case 5:
                            p = runtimeTree.SubUnit.CenterPos;
                            break;
                        case 2:
                            p = target.Position;
                            break;
                        case 3:
                            p = fromTarget.Position;
                            break;
                        case 6:
                            p = pos;
                            break;
                        default:
                            // Position 0 and other unlisted values use the skill's own
                            // GetPosition.
                            p = skill.GetPosition();
                            break;
                    }
                    //创建技能
                    long releaseId = battleField.IDGenerater.Get();
                    var releaseData1 = skill.Deployer.CreateReleaseData(releaseId, releaseId, fromTarget, null);
                    releaseData1.Set("Position", p);
                    skill.Deployer.DeploySkill(releaseId, true);
                }
            }
            return true;
        }
    }
}
