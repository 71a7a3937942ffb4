/*
 * Raises the caster's attack by one share per enemy magic hero. When this is the first running
 * copy for the caster's UnitId, it also applies a skill-cooldown change to those heroes. A counter
 * in the team's BattleData, keyed by UnitId, tracks how many copies are running. A UnitDie
 * subscription removes one share whenever one of those heroes dies. The caster's OnDead handler
 * lowers the counter and, when it reaches zero, sets the cooldown value back to zero.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 魔法窃取
    /// </summary>
    public class C2105301Impact : AImpactEffect
    {
        protected async override ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            // ReleaseDamage is stored as a percent and turned into a fraction. For example, 15
            // becomes 0.15.
            Fix64 releaseDamage = data.QueryFix64("ReleaseDamage")/100;

            BattleData battleData = skillData.Unit.TeamData.BattleData;
            // The counter is keyed by UnitId, so units sharing an id share it. The first call
            // reads 0 and stores 1.
            int unitNum = battleData.GetUnitNum(skillData.Unit.UnitId) + 1;
            battleData.SetUnitNum(skillData.Unit.UnitId, unitNum);

            LongArray units = skillData.BattleField.BattleUnit.GetUnitBySkillSite(skillData.EnemyCamp, SkillSite.MagicHero, skillData.Unit);
            // CheckTargets runs on the list before magicCount is taken, so the count reflects the
            // list after that call.
            SingleComponent<SkillHelper>.Instance.CheckTargets(units, skillData);
            int magicCount = units.Count;
            // Config OtherValue is a percent. For example, 20 gives a cooldown value of 0.2.
            PropertyValue cdDec = PropertyValue.Create(skillData.Config.OtherValue / 100, true);

            // Only the copy that moved the counter from 0 to 1 applies the cooldown change to the
            // enemy magic heroes.
            if (unitNum == 1)
            {
                for (int i = 0; i < units.Count; i++)
                {
                    SubUnit target = battleField.GetUnit(units[i]);
                    if (target != null)
                    {
                        target.UnitAttr.Refresh("SkillCDDec", cdDec);
                        if (GlobalConstant.PrintBattleLog)
                        {
                            skillData.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitTopName(target.UnitId)} [魔法窃取] 冷却增加比例: " + (cdDec.Value * 100).Format(4) + "%", skillData.Unit.IsEnemy);
                        }
                    }
                }
            }
            // The pooled list is disposed and the variable cleared. The OnDead handler later
            // assigns a fresh list to the same captured variable.
            units.Dispose();
            units = null;

            // The attack bonus is one share times the hero count. For example, 0.15 x 3 gives
            // 0.45.
            PropertyValue percent = PropertyValue.Create(releaseDamage * magicCount, true);
            skillData.Unit.UnitAttr.Refresh("AtkPercent", percent);
            if (GlobalConstant.PrintBattleLog)
            {
                skillData.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitTopName(skillData.Unit.UnitId)} [魔法窃取] 攻击比例: {(percent.Value * 100).Format(4)}% = {(releaseDamage * 100).Format(4)}% x {magicCount}", skillData.Unit.IsEnemy);
            }
            BattleType battleType = skillData.BattleType;
            var battleCamp = skillData.RealCamp;

            // Ignored once magicCount is 0 or the caster is no longer available. A death counts
            // only for a unit in the same battle type and a camp other than the caster's real
            // camp, and only if it is a magic-attack hero. Each such death lowers percent.Value by
            // one share, never below zero, and lowers magicCount. For example, 0.45 with count 3
            // becomes 0.30 with count 2.
            BattleMsgExtend.Subscribe<long>(skillData, "UnitDie", (id) => {

                if(magicCount == 0 || !skillData.UnitAvailable)
                    return;
                var target = battleField.GetUnit(id);
                if (target != null && battleType == target.BattleType && target.RealCamp != battleCamp)
                {
                    if(target.RefData.IsHero && target.UnitData.AtkType == AtkType.Magic)
                    {
                        percent.Value = (percent.Value >= releaseDamage) ? percent.Value - releaseDamage : 0;
                        magicCount--;
                        if (GlobalConstant.PrintBattleLog)
                        {
                            target.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitTopName(skillData.Unit.UnitId)} [魔法窃取] 攻击比例: {(releaseDamage * magicCount * 100).Format(4)}% = {(releaseDamage * 100).Format(4)}% x {magicCount}", target.IsEnemy);
                        }
                        // At zero the local reference is dropped. Later events return early on the
                        // magicCount check.
                        if (magicCount == 0)
                            percent = null;
                    }
                }
            });

            // On the caster's death the counter for its UnitId is lowered, and the handler stops
            // if no BattleData is reachable. Only when the counter lands exactly on 0 is cdDec set
            // to 0 and cleared; a value below zero still fetches and disposes the list but skips
            // that reset.
            skillData.Unit.OnDead += () =>
            {
                //玩家阵亡数量
                battleData = skillData.Unit?.TeamData?.BattleData;
                if (battleData == null)
                    return;
                unitNum = battleData.GetUnitNum(skillData.Unit.UnitId) - 1;
                battleData.SetUnitNum(skillData.Unit.UnitId, unitNum);
                if (unitNum <= 0)
                {
                    units = skillData.BattleField.BattleUnit.GetUnitBySkillSite(skillData.EnemyCamp, SkillSite.MagicHero, skillData.Unit);
                    SingleComponent<SkillHelper>.Instance.CheckTargets(units, skillData);
                    if (unitNum == 0)
                    {
                        for (int i = 0; i < units.Count; i++)
                        {
                            var target = battleField.GetUnit(units[i]);
                            if (target != null && cdDec != null)
                            {
                                cdDec.Value = 0;
                                if (GlobalConstant.PrintBattleLog)
                                {
                                    target.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitTopName(target.UnitId)} [魔法窃取] 冷却增加比例: -" + (cdDec.Value * 100).Format(4) + "%", target.IsEnemy);
                                }
                            }
                        }
                        cdDec = null;
                    }
                    units.Dispose();
                    units = null;
                }
            };

            await ETTask.CompletedTask;
            return true;
        }
    }
}
