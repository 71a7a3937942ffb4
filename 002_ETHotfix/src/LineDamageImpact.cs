/*
 * Sweeps a damage point along a straight line over the skill's LastTime. It publishes a battle
 * update action that calls MoveUpdateAction with a pooled per-unit dictionary, writes LastMovePos
 * and MovePos into the release data each frame, and on finishing removes the action and returns
 * the dictionary to the pool.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public class LineDamageImpact : AImpactEffect
    {
        public override bool OnlyArray => true;
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            Fix3 selfPosition = releaseData.Query<Fix3>("Position");
            Fix64[] startHitPos = skillData.Other.QueryFix64Array("HitStartOffset", false);
            // HitStartOffset is mirrored on x by Forward, then moved to the release Position, so
            // the start point follows the caster's facing.
            Fix3 startOffset = FixHelper.Array2Vector(startHitPos);
            startOffset.x *= skillData.Forward;
            startOffset += selfPosition;
            // The full sweep covers Area along x in the facing direction. For example, Area 4 with
            // Forward -1 travels 4 units toward negative x.
            Fix3 offset = Fix3.right * (skillData.Area * skillData.Forward);
            Fix64 skillDamage = releaseData.QueryFix64("SkillDamage");
            Fix64 releaseDamage = releaseData.QueryFix64("ReleaseDamage");
            // MoveDamage is SkillDamage scaled by ReleaseDamage as a percent. For example, 200 and
            // 50 give 100.
            releaseData.SetFix64("MoveDamage", skillDamage * releaseDamage / 100);
            Dictionary<long, Fix64> updateDict = Pools.GetDict<long, Fix64>();
            System.Action<SubUnit> selectAction = (target) => { SingleComponent<SkillHelper>.Instance.MoveUpdateAction(battleField, releaseID, target, updateDict, Fix64.inverse_1_2); };
            long actionId = battleField.IDGenerater.Get();
            battleField.MsgManager.Publish("AddBattleUpdateAction", actionId, selectAction);
            var frameTimer = skillData.BattleField.FrameTimer;
            Fix64 passTime = Fix64.zero;
            Fix64 lastTime = skillData.Config.LastTime;
            Fix3 lastPos = startOffset;
            bool firstMove = true;
            //偏移到正方向
            while (passTime < lastTime)
            {
                // The first frame sits on the start point, and later frames advance passTime by
                // 0.2. Clamping timeFactor keeps the last step from passing the end of the line.
                if (firstMove) { firstMove = false; }
                else { passTime += 0.2f; }
                Fix64 timeFactor = Fix64.Clamp01(passTime / lastTime);
                Fix3 movePos = startOffset + offset * timeFactor;
                releaseData.Set("LastMovePos", lastPos);
                releaseData.Set("MovePos", movePos);
                lastPos = movePos;
                bool ok = await frameTimer.WaitAsync(1);
                // The sweep stops early when the wait fails or the release becomes unusable, but
                // the cleanup still runs and the method returns true.
                if (!ok || battleField.UnAvailableSkill(releaseID)) { break; }
            }
            battleField.MsgManager.Publish("RemoveBattleUpdateAction", actionId);
            Pools.Release<long, Fix64>(updateDict);
            await ETTask.CompletedTask;
            return true;
        }


    }
}
