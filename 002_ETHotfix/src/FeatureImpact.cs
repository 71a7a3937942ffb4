/*
 * Applies feature attributes from the skill's FeatureData to a target or to team-level battle
 * data, then reports any HP change. ExecuteEx falls back to the caster as the target and calls
 * AddAttr. If the target's HP changed, it publishes RefreshArmor for armor units, or otherwise
 * adjusts enemy max HP and team HP. AddAttr chooses the BattleData store and key from
 * FeatureTarget, and DoAddAttr writes the attributes through Feature_RefOther. With BindTarget,
 * the caster's death clears the effect type and the group keyed by the caster's ID.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 特性系统
    /// </summary>
    public class FeatureImpact: AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            //无目标，作为其他附加特效
            if (targets == null)
            {
                // With no target list the feature applies once, to the caster. An empty but
                // non-null list goes to the base per-target path instead.
                var result1 =  await ExecuteEx(battleField, releaseID, null);
                if (!result1)
                {
                    return false;
                }

                return true;
            }

            var result = await base.ExecuteArray(battleField, releaseID, targets);
            return result;
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A null single target is skipped, unlike the array path, which falls back to the
            // caster.
            if (target == null)
            {
                return true;
            }

            var result = await ExecuteEx(battleField, releaseID, target);
            return result;
        }

        public async ETTask<bool> ExecuteEx(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);

            if (target == null)
            {
                target = skillData.Unit;
            }

            var featureTarget = FeatureTarget.Self;

            // HP is sampled before AddAttr so that a change caused by the attributes can be
            // detected afterwards.
            var unitHp = target.UnitData.Hp;
            var effectType = (EffectType) skillData.Other.QueryInt(ConfigConstant.EffectType);

            var featureData = skillData.Other.QueryData(DDataKeys.FeatureData);
            if (featureData != null && featureData.Count > 0)
            {
                featureTarget = (FeatureTarget) skillData.Other.QueryInt(ConfigConstant.FeatureTarget);
                AddAttr(effectType, featureTarget, featureData, skillData, target, Fix64.one);
            }

            var isCastleTarget = target.IsCastleTarget;
            var isArmor = target.IsArmor;

            var currUnitHp = target.UnitData.Hp;
            if (unitHp != currUnitHp)
            {
                //生命有改变
                if (isArmor)
                {
                    battleField.MsgManager.Publish<long>(MsgKeys.RefreshArmor, target.Id);
                }
                else
                {
                    if (target.IsEnemy)
                    {
                        // The HP difference is added to the battlefield's enemy max HP, e.g. a
                        // rise from 800 to 1000 adds 200.
                        skillData.BattleField.AddEnemyMaxHp(currUnitHp - unitHp);
                    }

                    if (isCastleTarget)
                    {
                        battleField.RefreshTeamHp(target.TeamData, 0, false);
                    }
                }
            }

            await ETTask.CompletedTask;

            return true;
        }

        /// <summary>
        /// Self and BindTarget write to the target's unit data; BindTeam and any other value write
        /// to its team data. The key is the caster ID for BindTarget and the target ID for
        /// BindTeam; Self and any other value fall back to 29.
        /// </summary>
        private BattleData GetBattleData(FeatureTarget featureTarget, SubUnit subUnit, SubUnit target, out long attribType)
        {
            BattleData data = null;
            attribType = 0;
            if (featureTarget == FeatureTarget.Self)
            {
                data = target.UnitData.BattleData;
            }
            else if (featureTarget == FeatureTarget.BindTarget)
            {
                //单个敌对单位
                data = target.UnitData.BattleData;
                attribType = subUnit.Id;
            }
            else if (featureTarget == FeatureTarget.BindTeam)
            {
                //绑定阵营
                data = target.TeamData.BattleData;
                attribType = target.Id;
            }
            else
            {
                data = target.TeamData.BattleData;
            }

            if (attribType == 0)
            {
                attribType = 29;
            }

            return data;
        }


        public void AddAttr(EffectType effectType, FeatureTarget featureTarget, DData featureData, SkillData skillData, SubUnit target, Fix64 percent)
        {
            if (featureData == null || featureData.Count == 0)
            {
                return;
            }

            target.UnitData.PrintFeatureLog(featureData, skillData.Config, featureTarget);
            target.UnitData.SetEffectType(effectType, true);

            //把属性存在敌方各阵营TeamData.BattleData里
            if (featureTarget == FeatureTarget.BindEnemyTeam)
            {
                //用单位Id绑定战斗属性
                var attrType = target.Id;
                // Each non-null team returned by GetCampTeamsByUnit(true, target) gets its own
                // write, keyed by the target's ID.
                var teams = target.BattleField.GetCampTeamsByUnit(true, target);
                for (var i = 0; i < teams.Count; ++i)
                {
                    var team = teams[i];
                    if (team != null)
                    {
                        var data = team.BattleData;
                        DoAddAttr(data, attrType, effectType, featureTarget, featureData, skillData, target, percent);
                    }
                }
            }
            else
            {
                var data = GetBattleData(featureTarget, skillData.Unit, target, out var attribType);
                DoAddAttr(data, attribType, effectType, featureTarget, featureData, skillData, target, percent);
            }
        }

        private void DoAddAttr(BattleData data, long attribType, EffectType effectType, FeatureTarget featureTarget, DData featureData, SkillData skillData,
        SubUnit target, Fix64 percent)
        {
            // The percent passed in is forwarded unchanged; ExecuteEx always passes one.
            SingleComponent<UnitHelper>.Instance.Feature_RefOther(data, attribType, target.UnitData, featureData, skillData.Config, percent);

            if (featureTarget == FeatureTarget.BindTarget)
            {
                //使用技能单位的生命周期
                var unitId = skillData.Unit.Id;
                // The handler captures data and unitId, so the cleanup hits the same store and key
                // used for the write; every call adds another OnDead handler to the caster.
                skillData.Unit.OnDead += () =>
                {
                    target.UnitData.SetEffectType(effectType, false);
                    data.Groups.Clear(unitId);
                };
            }
        }
    }
}
