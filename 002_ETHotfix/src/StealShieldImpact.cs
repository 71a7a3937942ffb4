/*
 * Gives the caster a new shield buff equal to a percentage (OtherValue) of the target's remaining
 * shield.
 */
using ETModel;

namespace ETHotfix
{
    public class StealShieldImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID,
            LongArray targets)
        {
            // Targets are processed through the base ExecuteArrayWithCastle.
            return await ExecuteArrayWithCastle(battleField, releaseID, targets);
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            // Only targets that have some shield left produce a buff. This method does not reduce
            // the target's own shield.
            int remain = target.UnitData.Shield.TotalRemainShield;
            if (remain > 0)
            {
                BuffData buff = SingleComponent<BuffHelper>.Instance.GetShield();
                buff.Id = battleField.IDGenerater.Get();
                // Example: 200 remaining shield with OtherValue 50 gives a shield worth 100. It
                // gets a fresh battlefield id and is added with the caster as both source and
                // holder.
                buff.Value = (remain * skillData.OtherValue) / Fix64.hundred;
                SingleComponent<BuffHelper>.Instance.AddBuff(buff, skillData.Unit, skillData.Unit, false);
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
