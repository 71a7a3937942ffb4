namespace ETModel
{
    /// <summary>
    /// What a team preset conflicts with (TeamPresetConflictItem.Code, sent to the client as a number).
    /// </summary>
    public enum TeamPresetConflictCode
    {
        // None is 0; the other numbers are guessed, in the order the services meet them.
        None = 0,
        TeamCountMismatch = 1,
        PresetConfigMissing = 2,
        HeroCountExceeded = 3,
        ReinforcementCountExceeded = 4,
        ShapeSkillCountExceeded = 5,
        CollectionSkillCountExceeded = 6,
        EngramSkillCountExceeded = 7,
        DuplicateShape = 8,
        MissingShape = 9,
        UnitUpRuleTargetConflict = 10,
        DuplicateComponent = 11,
        DuplicateHero = 12,
        MissingComponent = 13,
        MissingHero = 14,
        DuplicateShapeSkill = 15,
        InvalidShapeSkill = 16,
        DuplicateCollectionSkill = 17,
        InvalidCollectionSkill = 18,
        DuplicateEngramForge = 19,
        MissingEngramForge = 20,
        TeamLocked = 21,
        SlotTypeConflict = 22,
        UnitSlotLocked = 23,
        ClassConflict = 24,
        RuleConflict = 25,
        UnitCountLimit = 26,
        ReinforcementRemoved = 27,
        ShapeSkillLimit = 28,
        CollectSkillLimit = 29,
        DuplicateName = 30,
        DuplicatePreset = 31,
        AutoFillNoEmptySlot = 32,
        AutoFillPartial = 33,
        UnitUnavailable = 34,
        SlotLocked = 35,
        ValidationUnavailable = 36,
        VoidClash = 37,
        TeamSlotRule = 38,
        NO_UNIT = 39,
        SPIRIT_REALM_TAKEON = 40,
        SUPPORT_CHARACTER = 41,
        CANNOT_TAKEON = 42,
    }
}
