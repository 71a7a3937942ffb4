/*
 * Scripts a sequence for the caster. It walks forward a short way, then makes three related-skill
 * releases 1000 frame-timer units apart. It then heals itself every 1000 units until every
 * summoned unit is dead. Custom AI is switched on at the start and switched off at the end, with
 * selection released, only if the release is still available then. After each wait the release is
 * checked, and the method returns false as soon as it becomes unavailable.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 苏醒指令
    /// </summary>
    public class C3101902Impact : AImpactEffect
    {
        protected async override ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            Fix3 position = data.Query<Fix3>("Position") ;//进入运送点的坐标

            skillData.Unit.RefreshCustomeAI(true, 1);
            skillData.Unit.AddCanSelect();
            skillData.Unit.SetUnitState(UnitState.Run);

            Fix3 cur = skillData.Position;
            // Each step moves x by speed x 0.2 = 0.4 toward a goal 1 unit ahead, capped at
            // RightLimit - 2. With no cap this takes three steps: +0.4, +0.8, then +1.2 clamped to
            // +1.0.
            Fix64 speed = 2f;
            Fix64 startX = cur.x;
            Fix64 endX = startX + 1;
            var limit = skillData.BattleField.BattleInfo.RightLimit - 2;
            if (endX > limit)
                endX = limit;
            skillData.Unit.SetFlipX(false);
            do
            {
                var deltaDis = speed * 0.2f;
                cur.x = Fix64.Clamp(cur.x + deltaDis, startX, endX);
                skillData.Unit.RefreshBefore(cur);
                // One frame-timer unit passes between steps, and the release is checked after each
                // one.
                await skillData.BattleField.FrameTimer.WaitAsync(1);
                if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                    return false;
            }
            while (cur.x < endX);
            skillData.Unit.SetFlipX(true);
            skillData.Unit.SetUnitState(UnitState.Idle);

            //召唤喷漆工
            skillData.ReleaseRelativSkill(releaseID, position, false);
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            await skillData.BattleField.FrameTimer.WaitAsync(1000);
            //召唤制服营养师
            skillData.ReleaseRelativSkill2(releaseID, position, false);
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            await skillData.BattleField.FrameTimer.WaitAsync(1000);
            //召唤真最终神经战士
            skillData.ReleaseRelativSkill(releaseID, position, false);
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            await skillData.BattleField.FrameTimer.WaitAsync(1000);
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;

            // Built after all three releases, so it holds the SummonUnit arrays of both related
            // skills as they are at this point.
            LongArray list = LongArray.Create(skillData.RelativeSkill.SummonUnit.Length + skillData.RelativeSkill2.SummonUnit.Length, true);
            list.AddRange(skillData.RelativeSkill.SummonUnit, true);
            list.AddRange(skillData.RelativeSkill2.SummonUnit, true);
            bool isSuccess = false;
            //检查单位死亡，开启每秒治疗
            int cureHp = (skillData.Unit.MaxHp * (skillData.OtherValue / Fix64.hundred)).int_value;
            // The loop stops when no listed unit is alive, which for an empty list is at once. It
            // also stops after a wait if the release is unavailable or the caster is at full HP.
            while (true)
            {
                isSuccess = true;
                for (int i = 0; i < list.Length; i++)
                {
                    SubUnit target = battleField.GetUnit(list[i]);
                    if(target != null && !target.IsDie)
                    {
                        isSuccess = false;
                    }
                }
                if (isSuccess)
                    break;
                await skillData.BattleField.FrameTimer.WaitAsync(1000);
                if (battleField.UnAvailableSkill(releaseID) || skillData.Unit.HpPercent >= 1)//判断技能是否可用
                    break;
                skillData.Unit.LifeComponent.DoCure(cureHp, skillData.Unit, "None", false, skillData.GetSkillKind(), releaseID);
            }

            if(!battleField.UnAvailableSkill(releaseID))//判断技能是否可用
            {
                skillData.Unit.ReleaseCanSelect(-1);
                skillData.Unit.RefreshCustomeAI(false, 1);
            }
            list.Dispose();
            return true;
        }
    }
}
