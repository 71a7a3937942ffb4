/*
 * Removes buffs from a unit. A positive Id removes by buff type or by a specific buff id.
 * Otherwise the node removes the ids this tree assigned, or passes the skill data to
 * SkillHelper.AddBuff.
 */
using System;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// 移除增益效果
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/移除增益")]
    public class NPRemoveBuff : NPImpactData
    {
        [CustomLabel("是否释放者")]
        public bool IsSelf;
        [CustomLabel("唯一ID")]
        public int Id;
        [CustomLabel("移除前面添加增益")]
        public bool IsBeforeAdd;
        [Conditional("GetIsBefore", BoolTest.ShowIfTrue)]
        [CustomLabel("包含子增益")]
        public bool ContainSon;
        public bool GetIsBefore { get { return IsBeforeAdd; } }
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A missing or dead target ends with success even when the node is unavailable.
            if (target == null || target.IsDie) { return true; }
            if (UnAvailable) { return false; }
            var runtimeTree = RuntimeTree;
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            if (Id > 0)//根据ID移除
            {
                // Ids up to 99999 are cast to BuffType and removed by type; larger ids remove a
                // single buff by id.
                if (Id <= 99999)
                {
                    target.BuffComponent.RemoveBuffByType((BuffType)Id);
                }
                else
                {
                    target.BuffComponent.RemoveBuff(Id);
                }
            }
            else
            {
                //移除所有
                if (IsBeforeAdd)//移除之前的增益
                {
                    long maxId = runtimeTree.UniquId;
                    if (maxId > 0)
                    {
                        // Tree-assigned ids start at MainID * 100 + 1, and child ids start at
                        // MainID * 100 + 51. With MainID 12 and UniquId 1203, the loop removes
                        // 1201 to 1203. A UniquId of 0 or less removes nothing.
                        for (int buffId = runtimeTree.SkillConfig.MainID * 100 + 1; buffId <= maxId; buffId++)
                        {
                            target.BuffComponent.RemoveBuff(buffId);
                        }
                    }
                    if (ContainSon)//子增益
                    {
                        maxId = runtimeTree.ChildUniquId;
                        if (maxId > 0)
                        {
                            for (int buffId = runtimeTree.SkillConfig.MainID * 100 + 51; buffId <= maxId; buffId++)
                            {
                                target.BuffComponent.RemoveBuff(buffId);
                            }
                        }
                    }
                }
                else
                {
                    // With no Id and IsBeforeAdd off, the skill data goes to SkillHelper.AddBuff
                    // with these flags and this release.
                    SkillHelper.Instance.AddBuff(skillData, target, false, releaseID, false, false);
                }
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
