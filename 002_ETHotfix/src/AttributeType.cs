namespace ETHotfix
{
    /// <summary>
    /// Buff values a skill reads from its unit (UnitData.GetBuffValue: cooldowns, waves, buff times...) and the groups of a team's other attributes (vip, titles, hero parts, engram forge...). The numbers are a guess: buff values from 1, groups from 301, clear of BuffValueType and the other group ids, but for VIP (13, the group PlayerCultivateDataExtensions clears).
    /// </summary>
    public static class AttributeType
    {
        public const int HeroAttackSkillCd = 1;
        public const int Hero3SkillCD = 2;
        public const int SkillWaveCountAdd = 3;
        public const int SkillReleaseAmountAdd = 4;
        public const int AddBuffTime = 5;
        public const int AddOthersBuffTime = 6;
        public const int ExtraHitBack = 7;
        public const int AtkAreaExt = 8;
        public const int BlockBuff = 9;
        public const int Appellation = 301;
        public const int Bless = 302;
        public const int CastlePeakFairyMountain = 303;
        public const int Dress = 304;
        public const int EngramForge = 305;
        public const int EngramForgeCustom = 306;
        public const int EngramForgeDraw = 307;
        public const int EngramForgeItem = 308;
        public const int Fish = 309;
        public const int FishRod = 310;
        public const int Hero = 311;
        public const int HeroEngine = 312;
        public const int HeroPart = 313;
        public const int Picture = 314;
        public const int PlayerImage = 315;
        public const int Title = 316;
        // 13: the VIP group PlayerCultivateDataExtensions.RefreshVipAttr clears (13L), next after AttribGlobal's kinds.
        public const int Vip = 13;
        public const int WorldTree = 318;
    }
}
