/*
 * Releases a castle skill as a battle input: the unit id and skill MainID round-trip as two
 * strings through GetArgs and SetArgs, and Execute finds the player's own unit with
 * InputReleaseSkill.FindUnit, then releases the first of its castle skills whose MainID matches.
 */
namespace ETHotfix
{
    /// <summary>
    /// 手动释放基地技能: the player's click on a castle (shape) skill, by the skill's MainID
    /// (UnitSkillComponent.ReleaseShapeSkill), run on its frame for the player's unit of that UnitId.
    /// </summary>
    public class InputReleaseCastleSkill : ABattleInput
    {
        public int UnitId { get; private set; }
        public int SkillId { get; private set; }

        public InputReleaseCastleSkill()
        {
        }

        public InputReleaseCastleSkill(int unitId, int skillId)
        {
            UnitId = unitId;
            SkillId = skillId;
        }

        protected override string[] GetArgs() => new[] { UnitId.ToString(), SkillId.ToString() };

        protected override bool SetArgs(string[] args)
        {
            // Only exactly two integer strings are taken, e.g. ["3", "1201"] sets UnitId 3 and
            // SkillId 1201; otherwise both keep their values.
            if (args.Length != 2 || !int.TryParse(args[0], out int unitId) || !int.TryParse(args[1], out int skillId))
                return false;
            UnitId = unitId;
            SkillId = skillId;
            return true;
        }

        public override bool Execute()
        {
            SubUnit unit = InputReleaseSkill.FindUnit(BattleField, UnitId);
            // Null when no such unit is found or it has no castle skill list, and the input then
            // fails.
            var skills = unit?.SkillComponent.CastleSkill;
            if (skills == null)
                return false;
            foreach (SkillData skillData in skills)
            {
                if (skillData?.Config != null && skillData.Config.MainID == SkillId)
                    return unit.SkillComponent.ReleaseShapeSkill(skillData, false, true);
            }
            return false;
        }
    }
}
