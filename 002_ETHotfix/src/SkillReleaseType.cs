namespace ETHotfix
{
    /// <summary>
    /// How a skill is released. From Value (100) up the skill only carries values (ATrigger, SkillData); from 120 such skills fire again (SkillSummonReleaseType is put there); MainPassive below SMainPassive (SkillHelper). Which number each has beyond that is a guess.
    /// </summary>
    public enum SkillReleaseType
    {
        NormalAtk = 0,
        Active = 1,
        MainPassive = 2,
        SMainPassive = 3,
        Value = 100,
        ShapeSkill = 101,
        EngraveSkill = 102,
        SkillSummonReleaseType = 120,
    }
}
