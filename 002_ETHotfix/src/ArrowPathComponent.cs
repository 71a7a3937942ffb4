/*
 * Flies an arrow unit toward a destination fixed at launch, then resolves its hit once when a
 * timer fires. MoveTo stores the attacker and target, reads the arrow's speed, locks the
 * destination, and rounds the flight time down to a 0.2 step. It then schedules CheckShooted on
 * the battlefield frame timer. CheckShooted either damages selectable enemies around the
 * destination or tests a single-target hit, which can add skill bonuses, buffs and splash damage.
 * A hit releases related skills, and the arrow is removed by its stored id unless its unit or data
 * bean is already gone.
 */
using System;

namespace ETHotfix
{
    [ETModel.HideInHierarchy]
    public class ArrowPathComponent : BattleComponent
    {
        private ArrowUnit m_Unit;
        private SubUnit m_Atker;
        private SubUnit m_Target;
        private Fix64 m_Speed;
        private Fix3 m_StartPos;
        private Fix3 m_DesPos;
        private Fix64 m_TotalTime;
        /// <summary>
        /// Extra hit tolerance for CheckTrigger: zero for a plain aim, and 0.3 when the destination
        /// was predicted for a running target.
        /// </summary>
        private Fix64 m_Offset = Fix64.zero;
        /// <summary>
        /// Copied at awake so RemoveArrow still works after OnDisposed clears m_Unit.
        /// </summary>
        private long m_ArrowId = 0;
        /// <summary>
        /// Created once and reused, so repeated MoveTo calls pass the same delegate to the timer.
        /// </summary>
        private Action m_CheckShootedAction;

        protected override void OnAwake()
        {
            // The parent must hold an ArrowUnit; otherwise the cast yields null and the next line
            // throws.
            m_Unit = GetParent<BasicUnit>().Unit as ArrowUnit;
            m_ArrowId = m_Unit.Id;
        }

        protected override void OnDisposed()
        {
            m_Unit = null;
        }

        public void MoveTo(SubUnit atker, SubUnit target)
        {
            m_Atker = atker;
            m_Target = target;
            m_Speed = m_Unit.DBean.QueryFix64("speed");
            m_StartPos = m_Unit.Position;
            LockDestination();
            m_TotalTime = (m_StartPos - m_DesPos).magnitude2 / m_Speed;
            // Truncates to a multiple of 0.2, e.g. 0.93 / 0.2 = 4.65, integer part 4, giving 0.8;
            // any flight time under 0.2 becomes 0.
            m_TotalTime = (Fix64)((m_TotalTime / 0.2f).int_value * 0.2f);

            if (m_CheckShootedAction == null)
            {
                m_CheckShootedAction = CheckShooted;
            }
            // The hit is checked only once, at the end of the rounded flight; nothing updates the
            // destination during flight.
            m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(m_TotalTime), m_CheckShootedAction);
        }

        private void LockDestination()
        {
            // By default the arrow aims at the target's current hit position with no extra
            // tolerance.
            m_DesPos = m_Target.HitedPos;
            m_Offset = Fix64.zero;
            // Only a living, running target outside custom AI gets a predicted lead point, using
            // 80% of its move speed; with no move component the speed counts as zero.
            if (!m_Target.IsDie && m_Target.UnitState == UnitState.Run && !m_Target.InCustomAI)
            {
                UnitMoveComponent unitMoveComponent = m_Target.MoveComponent;
                Fix64 moveSpeed = unitMoveComponent?.MoveSpeed ?? Fix64.zero;
                int forward = m_Unit.Owner.Forward;
                m_DesPos = ArrowPathUtil.LockDesWithState(forward, m_Speed, moveSpeed * 0.8f, m_Unit.Position, m_DesPos);
                m_Offset = (Fix64)0.3f;
            }
        }

        private void CheckShooted()
        {
            // A dead or missing attacker cancels all damage, but the arrow is still removed.
            if (m_Atker == null || m_Atker.IsDie)
            {
                RemoveArrow();
                return;
            }
            // This early return leaves the arrow unremoved.
            if (m_Unit == null || m_Unit.DBean == null)
            {
                return;
            }
            Fix64 area = m_Unit.DBean.QueryFix64("area");
            Fix64 areaDamage = m_Unit.DBean.QueryFix64("areaDamage");
            // A positive area switches to area mode; in single mode an unselectable target means a
            // miss, but the arrow is still removed.
            bool haveRange = area > 0;
            bool isShootTarget = false;
            if (haveRange)
            {
                isShootTarget = CheckShootedArea(area, areaDamage);
            }
            else if (!m_Target.CantSelected)
            {
                isShootTarget = CheckShootedSingle();
            }

            if (isShootTarget)
            {
                InvokeRelativeSkill();
            }
            RemoveArrow();
        }

        private bool CheckShootedArea(Fix64 area, Fix64 areaDamage)
        {
            var atker = m_Atker;
            // Candidates come from the attacker's enemy camp, filtered by the arrow's skill site;
            // the list is disposed on both return paths.
            var units = atker.BattleField.BattleUnit.GetUnitBySkillSite(atker.UnitData.EnemyCamp, m_Unit.DBean.QueryHEnum<SkillSite>("skillSite", false), atker, false);
            int length = units.Length;
            if (length == 0)
            {
                units.Dispose();
                units = null;
                return false;
            }
            Fix64 damage = m_Unit.DBean.QueryFix64("damage");
            // areaDamage is a percentage of base damage, e.g. areaDamage 50 and damage 200 give
            // 100 per unit hit.
            damage = areaDamage / Fix64.hundred * damage;
            long damageType = m_Unit.DBean.QueryLong("damageType", 0L);
            int arrowAttr = m_Unit.DBean.QueryInt("arrowAttr", 0);
            var hitMagic = m_Unit.DBean.QueryString("hitMagic");
            int count = 0;
            Fix64 hitBack = m_Unit.DBean.QueryFix64("rangehitback");
            Fix3 src = m_DesPos;
            int restCount = units.Length;
            for (int i = 0; i < length; i++)
            {
                // Stops mid-loop if the attacker dies from an earlier attack's effects.
                if (atker.IsDie || restCount <= 0)
                {
                    break;
                }
                var item = BattleField.GetUnit(units[i]);
                if (item == null || item.CantSelected)
                {
                    continue;
                }
                // The area is centred on the locked destination, not on the attacker.
                bool shooted = item.CheckInArea(src, area);
                if (shooted == false)
                {
                    continue;
                }
                BattleField.FightComponent.Attack(atker.Id, item.Id, damage, false, damageType, arrowAttr);
                if (hitBack > 0)
                {
                    // Knockback pushes away from the destination point.
                    item.MoveComponent?.PlayHitBack(hitBack, src, atker.Id);
                }
                count++;
                restCount--;
            }
            units.Dispose();
            units = null;
            // True only if at least one unit was damaged, which then triggers related skills.
            return count > 0;
        }

        private bool CheckShootedSingle()
        {
            // A hit is judged at the locked destination, widened by m_Offset for predicted aims.
            bool shooted = m_Target.CheckTrigger(m_DesPos, m_Offset);
            if (!shooted)
            {
                return false;
            }
            long damageType = m_Unit.DBean.QueryLong("damageType", 0L);
            SkillData skillData = null;
            long releaseID = m_Unit.DBean.QueryLong("releaseID", 0L);
            if (releaseID > 0)
            {
                // A hit whose skill is no longer available still counts as a hit but deals no
                // damage.
                if (BattleField.UnAvailableSkill(releaseID))
                {
                    return true;
                }
                DData lSkillInfo = BattleField.SkillRelease.Get(releaseID);
                skillData = lSkillInfo.Query<SkillData>("SkillData");
            }
            int arrowAttr = m_Unit.DBean.QueryInt("arrowAttr", 0);
            Fix64 damage = m_Unit.DBean.QueryFix64("damage");
            // Percent bonus that grows with flight distance from start to destination.
            Fix64 distDamage = Fix3.Distance2(m_DesPos, m_StartPos) * m_Unit.DBean.QueryFix64("distDamage");
            Fix64 actualDistDamage = distDamage;
            // DeepToLowHp is a percent threshold, e.g. 30 means a target at or below 30% HP gets
            // DeepToLowHpValue extra percent points.
            if (skillData != null && skillData.Config.DeepToLowHp > 0 && m_Target.LifeComponent != null && m_Target.HpPercent <= (skillData.Config.DeepToLowHp / 100f))
            {
                actualDistDamage += skillData.Config.DeepToLowHpValue;
            }
            // Final damage is base times one plus the percent bonus, e.g. a 20% bonus on 100 deals
            // 120.
            BattleField.FightComponent.Attack(m_Atker.Id, m_Target.Id, (Fix64.one + actualDistDamage / 100f) * damage, false, damageType, arrowAttr);
            if (skillData != null)
            {
                // Buffs and the ShootTarget trigger apply only if the target survived the hit.
                if (!m_Target.IsDie)
                {
                    SingleComponent<SkillHelper>.Instance.AddBuff(skillData, m_Target, true, releaseID);
                    skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.ShootTarget, releaseID, m_Target);
                }
                // Splash runs only while the skill is still available after the main hit.
                if (!BattleField.UnAvailableSkill(releaseID))
                {
                    if ((skillData.Config.BackDamage > 0 || skillData.Config.AroundDamage > 0))
                    {
                        Fix3 src = m_DesPos;
                        Fix64 hitBack = m_Unit.DBean.QueryFix64("rangehitback");
                        var units = m_Target.BattleField.BattleUnit.GetUnitBySkillSite(m_Target.EnemyCamp, m_Unit.DBean.QueryHEnum<SkillSite>("skillSite", false), m_Atker, false);
                        int length = units.Length;
                        Fix64 areaDis = skillData.Area;
                        Fix64 frontDamage = skillData.GetAttrValue((int)skillData.Config.BackDamage); 
                        for (int i = 0; i < length; i++)
                        {
                            if (BattleField.UnAvailableSkill(releaseID) || m_Atker.IsDie)
                            {
                                break;
                            }
                            var item = BattleField.GetUnit(units[i]);
                            if (item == null || item == m_Target || item.CantSelected)
                            {
                                continue;
                            }
                            // Signed distance ahead of the destination along the skill's facing;
                            // the front band runs from 0.1 behind to areaDis ahead within a
                            // limited vertical spread.
                            var offset = (item.Position.x - src.x) * skillData.Forward;
                            bool inFrontRange = skillData.Config.BackDamage > 0 && (offset.flt_value >= -0.1f && offset <= areaDis && Fix64.Abs(item.Position.y - src.y) <= Fix64.Max(areaDis * Fix64.inverse_1_2, (Fix64)0.2f));
                            // The side range is a fixed small radius around the destination,
                            // independent of the skill area.
                            bool inSideRrange = skillData.Config.AroundDamage > 0 && item.CheckInArea(src, Fix64.inverse_1_2);
                            shooted = inFrontRange || inSideRrange;

                            if (shooted == false)
                            {
                                continue;
                            }
                            // Reset per unit, so one unit's low-HP bonus never carries over to the
                            // next.
                            actualDistDamage = distDamage;
                            if (skillData.Config.DeepToLowHp > 0 && item.LifeComponent != null && item.HpPercent <= skillData.Config.DeepToLowHp / Fix64.hundred)
                            {
                                actualDistDamage += skillData.Config.DeepToLowHpValue;
                            }
                            // A unit inside both ranges is attacked twice.
                            if (inFrontRange)
                            {
                                // Front damage has no base 100%, e.g. frontDamage 50 plus 10 on
                                // damage 100 deals 60.
                                BattleField.FightComponent.Attack(m_Atker.Id, item.Id, (frontDamage + actualDistDamage) / Fix64.hundred * damage, false, damageType, arrowAttr);
                            }
                            if (inSideRrange)
                            {
                                BattleField.FightComponent.Attack(m_Atker.Id, item.Id, (skillData.Config.AroundDamage + actualDistDamage) / 100f * damage, false, damageType, arrowAttr);
                            }
                            if (hitBack > 0)
                            {
                                item.MoveComponent?.PlayHitBack(hitBack, src, skillData.UnitIID);
                            }
                            // Rechecked after attacking, since the attacks can end the skill
                            // before buffs are added.
                            if (BattleField.UnAvailableSkill(releaseID))
                            {
                                break;
                            }
                            SingleComponent<SkillHelper>.Instance.AddBuff(skillData, item, true, releaseID);
                        }
                        units.Dispose();
                        units = null;
                    }
                }
            }
            return true;
        }

        private void InvokeRelativeSkill()
        {
            long releaseID = m_Unit.DBean.QueryLong("releaseID", 0L);
            // Related skills are released only while the arrow's skill is still available.
            if (BattleField.UnAvailableSkill(releaseID))
            {
                return;
            }
            DData lSkillInfo = BattleField.SkillRelease.Get(releaseID);
            SkillData skillData = lSkillInfo.Query<SkillData>("SkillData");
            // Both relative skill releases start from the arrow's destination, not the target's
            // current position.
            skillData.ReleaseRelativSkill(releaseID, m_DesPos, true);
            skillData.ReleaseRelativSkill2(releaseID, m_DesPos, true);
        }

        private void RemoveArrow()
        {
            // Uses the id saved at awake and does nothing if the battlefield is already gone.
            BattleField?.BattleUnit.RemoveArrow(m_ArrowId);
        }
    }
}
