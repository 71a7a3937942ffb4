/*
 * Makes a target unit switch sides for a set time and buffs it during that time. Execute first
 * asks BuffHelper.AddMutiny. When BattleUnit.GetMutinyTime for the target is negative, it applies
 * BuffList, fires the Buff trigger and gives the caster the InMutiny ability. It may also change
 * the caster's animation, and it stores a MutinyOverAction on the target that undoes all this when
 * the mutiny ends. Every accepted target then has the duration passed to BattleUnit.SetMutinyUnit;
 * a target whose mutiny time is not negative only gets this step.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 对方单位倒戈（倒戈期间不处理英雄BUFF）
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/倒戈")]
    public class NPMutiny : NPImpactData
    {
        [CustomLabel("时长")]
        public float Time;
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "增益")]
        public SingleBuffDataList BuffList;
        [SerializeReference]
        [Reference]
        public NPChangeAnim ChangeAnim = new NPChangeAnim();

        /// <summary>
        /// Assigns ids to every configured buff through SkillHelper.InitBuffId before execution; a
        /// null BuffList is skipped.
        /// </summary>
        protected override void OnInit()
        {
            List<SingleBuffData> list = BuffList?.List;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    SingleBuffData data = list[i];
                    SkillHelper.Instance.InitBuffId(RuntimeTree, data);
                }
            }
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (UnAvailable) { return false; }
            if (target == null || target.IsDie)
            {
                return true;
            }
            var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            Fix64 lastTime = Time;
            // When AddMutiny refuses the target, nothing is applied and the node still reports
            // success.
            if (!BuffHelper.Instance.AddMutiny(target, skillData.Unit))
            {
                return true;
            }
            if (battleField.BattleUnit.GetMutinyTime(target.Id) < 0)
            {
                //添加增益
                SkillHelper.Instance.AddBuffs(runtimeTree, skillData, target, BuffList.List, skillData.Unit);
                // IsAdd is false while the Buff trigger fires here and true when it fires again at
                // the end, so the same trigger sees which phase it is in.
                releaseData.SetBoolean("IsAdd", false);
                skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Buff, releaseID, target);
                skillData.Unit.UnitData.Ability.AddAbility(AbilityTag.InMutiny, 1);
                bool existAnim = !string.IsNullOrEmpty(ChangeAnim.IdleAnim);
                // The animation change depends on the caster's MutinyNum, checked after InMutiny
                // is added. The reset below waits until MutinyNum drops to 0 or below.
                if (existAnim && skillData.Unit.UnitData.MutinyNum > 0)
                {
                    await ChangeAnim.Execute(battleField, releaseID, skillData.Unit);
                }
                // Keeps the release data alive past this node; the RefRelease at the end of
                // MutinyOverAction is the matching release.
                battleField.SkillRelease.RefRetain(releaseID, 1);
                target.UnitData.MutinyOverAction = () =>
                {
                    SkillHelper.Instance.RemoveBuffs(target, BuffList.List, true);
                    if (GlobalConstant.PrintBattleLog)
                    {
                        battleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(target.UnitId)}]结束倒戈", target.IsEnemy);
                    }
                    // Buffs are removed and the end is logged even if the release or the skill is
                    // gone. Everything after this relies on them and is skipped in that case.
                    if (battleField.UnAvailableSkill(releaseID) || skillData.IsDisposed)
                    {
                        return;
                    }
                    if (skillData.Unit?.UnitData != null)
                    {
                        skillData.Unit.UnitData.Ability?.SubAbility(AbilityTag.InMutiny, 1);
                        if (existAnim && skillData.Unit.UnitData.MutinyNum <= 0)
                        {
                            SkillHelper.Instance.ResetAnim(skillData.Unit);
                            // After the animation reset, the caster's current state is applied
                            // again only for states at or below Attack.
                            if (skillData.Unit.UnitState <= UnitState.Attack)//发起攻击后的技能
                            {
                                skillData.Unit.SetUnitState(skillData.Unit.UnitState);
                            }
                        }
                    }
                    skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.AfterMutiny, releaseID, target);
                    if (battleField.UnAvailableSkill(releaseID))
                    {
                        return;
                    }
                    releaseData.SetBoolean("IsAdd", true);
                    skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Buff, releaseID, target);
                    battleField.SkillRelease?.RefRelease(releaseID);
                };
            }

            if (GlobalConstant.PrintBattleLog)
            {
                battleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(target.UnitId)}]倒戈: {lastTime}秒", target.IsEnemy);
            }
            battleField.BattleUnit.SetMutinyUnit(target.Id, lastTime, skillData.UnitIID);
            return true;
        }

        public override List<string> GetAllModels()
        {
            List<string> modelList = new List<string>();
            if (BuffList != null)
            {
                foreach (SingleBuffData buffData in BuffList)
                {
                    modelList.AddRange(buffData.GetAllModels(buffData));
                }
            }
            return modelList;
        }

        public override List<string> GetSkins()
        {
            List<string> list = new List<string>();
            if (BuffList != null)
            {
                foreach (SingleBuffData data in BuffList)
                {
                    list.AddRange(data.GetSkins(data));
                }
            }
            return list;
        }
    }
}
