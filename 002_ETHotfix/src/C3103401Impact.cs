/*
 * Switches a unit between a site-2 posture and a site-1 posture, over and over while the skill's
 * timers keep firing. Execute sets the site-2 posture at once, with no tween. It then subscribes
 * to RefreshControlValue on the SkillData, so that when the target's ControlValue falls to zero or
 * below, EnterLand runs. EnterLand tweens the unit down to site 1 and applies DefPercent and
 * ResPercent reductions under the release ID. After LastTime it schedules EnterAir, which tweens
 * the unit back up, resets ControlValue to 100 and swaps those grouped modifiers for a ResPercent
 * gain. WaitFly performs the vertical tween in both directions.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 黑龙-进入空中
    /// </summary>
    public class C3103401Impact: AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // An unavailable release reports false; a null or dead target returns true without
            // anything being applied.
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            if (target == null || target.IsDie)
            {
                return true;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);
            //空中
            target.BarComponent.SetOtherBar(2, -1);

            // With isInit true, EnterAir skips the selectability and AI toggles, the lift tween
            // and the Idle change. It only applies site 2, the bar state, ControlValue 100, the
            // first motion set and the ResPercent gain. Coroutine starts it without awaiting.
            EnterAir(target, skillData, true).Coroutine();

            // The handler runs for any unit's refresh, so it filters on target.Id; EnterLand
            // itself returns early once the unit already sits at site 1.
            skillData.Subscribe<long>(BattleMsgKeys.RefreshControlValue, (id) =>
            {
                if (id == target.Id)
                {
                    int v = target.BattleData.QueryInt(AttribType.ControlValue);
                    if (v <= 0)
                    {
                        EnterLand(target, skillData).Coroutine();
                    }
                }
            }, true);

            await ETTask.CompletedTask;

            return true;
        }

        /// <summary>
        /// ChangeSite, the bar state and the ControlValue reset all happen before any await, so
        /// they stay in effect even if the tween reports false and the method returns early.
        /// </summary>
        private async ETTask EnterAir(SubUnit target, SkillData skillData, bool isInit)
        {
            //进入空中
            target.BattleField.BattleUnit.ChangeSite(target, 2);

            target.BarComponent.SetOtherState(true);
            target.BarComponent.RefreshOther(1, false);

            target.BattleData.SetOther(AttribType.ControlValue, 100);

            if (!isInit)
            {
                target.AddCanSelect();
                target.RefreshCustomeAI(true);

                //上去
                target.SpineBone?.Play(SpineMotion.Idle2_Idle1, 1, null, false, false);
                // A false tween result stops here, so the motions, Idle state, selectability, AI
                // and the ResPercent gain below are left as they were.
                var isUp = await WaitFly(target, true);
                if (!isUp)
                {
                    return;
                }
            }

            target.BattleData.SetOther(AttribType.Motion_Attack, SpineMotion.Attack);
            target.BattleData.SetOther(AttribType.Motion_Idle, SpineMotion.Idle);
            target.BattleData.SetOther(AttribType.Motion_Die, SpineMotion.Die);

            //idle
            if (!isInit)
            {
                target.SetUnitState(UnitState.Idle);
                target.ReleaseCanSelect();
                target.RefreshCustomeAI(false);
            }

            // Clears everything grouped under this release ID, including EnterLand's reductions,
            // before the ResPercent change is added with the same ID as its last argument.
            target.BattleData.Groups.Clear(skillData.ReleaseID);

            //进入空中，魔防提升
            SingleComponent<GlobalAttrHelper>.Instance.Invoke(target.BattleData, AttribType.ResPercent, skillData.DamagePercent, skillData.ReleaseID);

            if (GlobalConstant.PrintBattleLog)
            {
                target.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitTopName(target.UnitId)}进入飞行姿态: 魔防增加{skillData.DamagePercent}%");
            }
        }

        /// <summary>
        /// Does nothing for a unit already at site 1. Selectability and custom AI are toggled
        /// around the descent tween. On success the second motion set is set, the unit idles, moves
        /// to site 1 and fires the TargetPos trigger, and only then are the grouped modifiers
        /// swapped.
        /// </summary>
        private async ETTask EnterLand(SubUnit target, SkillData skillData)
        {
            if (target.UnitData.Site == 1)
            {
                return;
            }
            target.AddCanSelect();
            target.BarComponent.SetOtherState(false);
            target.RefreshCustomeAI(true);

            //下去
            target.SpineBone?.Play(SpineMotion.Idle1_Idle2, 1, null, false, false);
            var isDown = await WaitFly(target, false);
            if (!isDown)
            {
                return;
            }

            target.BattleData.SetOther(AttribType.Motion_Attack, SpineMotion.Attack2);
            target.BattleData.SetOther(AttribType.Motion_Idle, SpineMotion.Idle2);
            target.BattleData.SetOther(AttribType.Motion_Die, SpineMotion.Die2);

            target.SetUnitState(UnitState.Idle);

            target.BattleField.BattleUnit.ChangeSite(target, 1);

            skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.TargetPos, skillData.ReleaseID, target);

            target.ReleaseCanSelect();
            target.RefreshCustomeAI(false);
            target.BattleData.Groups.Clear(skillData.ReleaseID);

            // One negated value drives both reductions, e.g. OtherValue 20 passes -20 to
            // DefPercent and ResPercent, and the log prints 20.
            var value = -skillData.OtherValue;
            //进入地面，物防魔防减少
            SingleComponent<GlobalAttrHelper>.Instance.Invoke(target.BattleData, AttribType.DefPercent,  value, skillData.ReleaseID);
            SingleComponent<GlobalAttrHelper>.Instance.Invoke(target.BattleData, AttribType.ResPercent, value, skillData.ReleaseID);

            if (GlobalConstant.PrintBattleLog)
            {
                target.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitTopName(target.UnitId)}进入地面姿态: 物防魔防减少{-value}%");
            }

            // Schedules the climb back with isInit false after LastTime, so the cycle repeats
            // without any further control-value change.
            target.BattleField.FrameTimer.Delay(skillData.LastTime.MicroSec(), () =>
            {
                EnterAir(target, skillData, false).Coroutine();
            });
        }

        /// <summary>
        /// Rising targets the GetLoadY height for the unit's configured Row, or 0 when Row is
        /// absent; descending targets the height for half of GetMaxRow(1). The duration is the
        /// distance over a fixed speed of 1.2, e.g. start 0.6 and target 3.0 give chg 2.4 and time
        /// 2. The awaited tween result is returned to the caller.
        /// </summary>
        private async ETTask<bool> WaitFly(SubUnit target, bool isUp)
        {
            var startPos = target.Position.y;
            Fix64 targetY;
            if (isUp)
            {
                var row = 0;
                if (target.RefData.Other.ContainsKey(ConfigConstant.Row))
                {
                    row = target.RefData.Other.QueryInt(ConfigConstant.Row);
                }
                targetY = SingleComponent<MapComponent>.Instance.GetLoadY(row, false, target.BattleField, true);
            }
            else
            {
                targetY = SingleComponent<MapComponent>.Instance.GetLoadY(SingleComponent<MapComponent>.Instance.GetMaxRow(1) / 2, true, target.BattleField, true);
            }

            var chg = targetY - startPos;
            Fix64 speed = Fix64.New(1.2);
            var time = Fix64.Abs(chg) / speed;

            var tween = target.BattleField.TweenComponent.Create();
            return await tween.TweenType(AnimationType.Linear).From(0f).To(1).Duration(time.flt_value).UpdateAction((percent, value) =>
            {
                if (target.IsDie)
                {
                    return;
                }
                var pos = target.Position;
                // Y is recomputed from the captured start each update instead of being
                // accumulated, so it reaches targetY exactly when percent is 1; x and z keep their
                // current values.
                pos.y = startPos + chg * percent;

                target.RefreshBefore(pos);
            }).AsyncStart();
        }
    }
}
