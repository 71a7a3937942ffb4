/*
 * Runs a charged skill: the unit plays its animation, waits through a charge window while
 * listening for interrupts, and then either fails or lets the release continue. ExecuteArray
 * passes each target, or the caster when no list is given, to Execute and stops at the first
 * false. Execute schedules a timer that returns the unit to Idle after the animation, then polls
 * the release every frame. RegisterInterrupt installs a one-shot handler that sets IsInterrupt on
 * the shared release data, and the same call with false removes it on every exit after
 * subscribing. Tutorial releases publish stage events 1, 2 and 3.
 */
using ETModel;
using System;

namespace ETHotfix
{
    // 蓄力释放
    public class HoldImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
            {
                if (battleField.UnAvailableSkill(releaseID)) { return false; }
                DData releaseData = battleField.SkillRelease.Get(releaseID);
                SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
                bool ok = await Execute(battleField, releaseID, skillData.Unit);
                if (!ok) { return false; }
                return true;
            }

            for (int i = 0; i < targets.Length; i++)
            {
                // GetUnit may return null, and Execute treats a null unit as success, so missing
                // units are skipped.
                bool ok = await Execute(battleField, releaseID, battleField.GetUnit(targets[i], true));
                if (!ok) { return false; }
            }
            return true;
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null) { return true; }
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            // This call is paired with the calls passing false on the interrupt and completion
            // paths.
            target.RefreshCustomeAI(true, 1);
            string animName = GetPlayAnim(skillData);
            Fix64 waitTime = skillData.OtherValue; //合法判定
            Fix64 atkTime = skillData.Config.AtkAnimTime;
            Fix64 animTime = target.GetAnimTime(animName);
            // If the animation is shorter than the charge window, the charge starts only after the
            // animation ends; otherwise it starts at once. For example, animTime 0.4 and waitTime
            // 1 give 0.4, while animTime 1.5 gives 0.
            Fix64 invokeWaitTime = animTime < waitTime ? animTime : Fix64.zero;
            //播放动画
            BattleCancellationTokenSource cancel = BattleComponent.Create<BattleCancellationTokenSource>(battleField, null);
            string key = skillData.Other.QueryString("TutorialType", null);
            bool isTutorial = key != null;
            string eventKey = string.Empty;
            bool firstTutorial = isTutorial;
            if (isTutorial)
            {
                eventKey = $"{key}Tutorial";
            }
            target.SetUnitState(UnitState.Skill, null, false);
            // The Idle reset delay is the longer of animTime and atkTime when there is no
            // pre-wait, otherwise invokeWaitTime + atkTime. For example, invokeWaitTime 0.4 and
            // atkTime 1.2 give 1.6.
            skillData.BattleField.FrameTimer.Delay(FixHelper.MicroSec(invokeWaitTime == Fix64.zero ? Fix64.Max(animTime, atkTime) : invokeWaitTime + atkTime), () =>
            {
                target.SetUnitState(UnitState.Idle);
                cancel.Dispose();
            }, cancel.Token);

            if (invokeWaitTime > Fix64.zero)
            {
                await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(invokeWaitTime));
                if (battleField.UnAvailableSkill(releaseID)) { cancel.Cancel(); return false; }
            }

            Fix64 passTime = Fix64.zero;
            string interruptType = skillData.Other.QueryString("InterruptType", null);
            // The handler is subscribed before the loop so that a hit or control effect during the
            // charge can set IsInterrupt.
            RegisterInterrupt(interruptType, skillData, releaseData, target, true);
            while (passTime < waitTime)
            {
                // Each iteration waits one frame and counts 0.2 toward waitTime.
                passTime += 0.2f;
                await skillData.BattleField.FrameTimer.WaitAsync(1);
                if (battleField.UnAvailableSkill(releaseID)) { cancel.Dispose(); RegisterInterrupt(interruptType, skillData, releaseData, target, false); return false; }
                if (releaseData.QueryBoolean("IsInterrupt")) { break; }
                if (firstTutorial && passTime >= 0.5f)
                {
                    firstTutorial = false;
                    battleField.MsgManager.Publish(eventKey, 1);
                }
            }
            RegisterInterrupt(interruptType, skillData, releaseData, target, false);
            if (battleField.UnAvailableSkill(releaseID)) { cancel.Dispose(); return false; }
            if (releaseData.QueryBoolean("IsInterrupt"))//被打断
            {
                if (isTutorial)
                {
                    battleField.MsgManager.Publish(eventKey, 2);
                }
                cancel.Cancel();
                if (battleField.UnAvailableSkill(releaseID)) { return false; }
                target.SetUnitState(UnitState.Idle);
                target.RefreshCustomeAI(false, 1);
                Fix64 interruptCD = skillData.Other.QueryFix64("InterruptCD");
                if (interruptCD > 0)
                {
                    // On an interrupt, ResetTime receives CoolTime × InterruptCD / 100. For
                    // example, CoolTime 10 and InterruptCD 30 give 3.
                    skillData.ResetTime(skillData.CoolTime * interruptCD / 100);
                }
                return false;
            }
            if (isTutorial)
            {
                battleField.MsgManager.Publish(eventKey, 3);
            }
            // Waits out the rest of the attack time. For example, atkTime 1.2 and waitTime 1 leave
            // 0.2.
            await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(atkTime - waitTime));
            if (battleField.UnAvailableSkill(releaseID)) { cancel.Dispose(); return false; }
            target.RefreshCustomeAI(false, 1);
            return true;
        }

        public string GetPlayAnim(SkillData skillData)
        {
            string animType = skillData.Other.QueryString("AnimType", null);
            if (!string.IsNullOrEmpty(animType)) { return animType; }

            return "Skill";
        }

        /// <summary>
        /// Only FrozenSkill and LimitControled have handlers; any other type, including null,
        /// neither registers nor unregisters anything.
        /// </summary>
        public void RegisterInterrupt(string type, SkillData skillData, DData releaseData, SubUnit target, bool isRegist)
        {
            switch (type)
            {
                case "FrozenSkill":
                    OnAttrHited(type, skillData, releaseData, target, isRegist);
                    break;
                case "LimitControled":
                    OnLimitControled(type, skillData, releaseData, target, isRegist);
                    break;
            }
        }

        public void OnAttrHited(string type, SkillData skillData, DData releaseData, SubUnit target, bool isRegist)
        {
            // The subscription is keyed by the release's IID, so the call with false removes
            // exactly this handler; both calls read the same IID.
            long iid = releaseData.QueryLong("IID", 0);
            if (isRegist)
            {
                target.SubscribeOnce<SubUnit, SubUnit, int, long>("AttrHited", (fromUnit, unit, attr, damageType) =>
                {
                    if (target != null && unit.Id == target.Id)
                    {
                        if (type == "FrozenSkill")
                        {
                            // For FrozenSkill, only a hit with attr 2 and a damageType of at least
                            // 9999999 interrupts the charge.
                            if (attr != 2 || damageType < 9999999) { return; }
                        }

                        if (GlobalConstant.PrintBattleLog)
                        {
                            target.BattleField.BattleInfo.AddLog(SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId) + " 蓄力技能被打断！", target.IsEnemy);
                        }
                        // Setting the flag is the handler's only effect; the polling loop in
                        // Execute sees it on its next frame.
                        releaseData.SetBoolean("IsInterrupt", true);
                    }
                }, iid);
            }
            else
            {
                target.UnsubscribeOnce(iid);
            }
        }

        public void OnLimitControled(string type, SkillData skillData, DData releaseData, SubUnit target, bool isRegist)
        {
            long iid = releaseData.QueryLong("IID", 0);
            if (isRegist)
            {
                target.SubscribeOnce<long>("UnitLimitControled", (iid) =>
                {
                    if (iid == target.Id)
                    {
                        if (GlobalConstant.PrintBattleLog)
                        {
                            target.BattleField.BattleInfo.AddLog(SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId) + " 蓄力技能被打断！", target.IsEnemy);
                        }
                        releaseData.SetBoolean("IsInterrupt", true);
                    }
                }, iid);
            }
            else
            {
                target.UnsubscribeOnce(iid);
            }
        }
    }
}
