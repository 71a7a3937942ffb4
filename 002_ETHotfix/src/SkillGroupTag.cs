namespace ETHotfix
{
    /// <summary>
    /// 神之陨落技能组: the team whose shape and collection skills are set (Player.SetSlotSkill's
    /// team type). Guessed from the callers: each group is the skills of its TeamGroupType team
    /// (Bak: team 1's support).
    /// </summary>
    public enum SkillGroupTag
    {
        GodFallGroup1 = (int)TeamGroupType.GodFallTeamGroup1,
        GodFallGroup2 = (int)TeamGroupType.GodFallTeamGroup2,
        GodFallGroup1Bak = (int)TeamGroupType.GodFallTeamGroup1Sup,
        GodFallGroup1Rel1 = (int)TeamGroupType.GodFallTeamGroup1Rel1,
        GodFallGroup1Rel2 = (int)TeamGroupType.GodFallTeamGroup1Rel2,
    }
}
