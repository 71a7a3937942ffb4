namespace ETHotfix
{
    /// <summary>
    /// What a hit came from, passed as a long beside the damage: small numbers name a kind of hit,
    /// from TypeSkill up the number is the skill release's id. 100 is damage bounced back by
    /// resilience (SubUnit), which no hit buff answers. Only TypeSkill (9999999, as BuffHelper and
    /// HoldImpact compare) and 100 show in the code; the small numbers are a guess.
    /// </summary>
    public static class DamageType
    {
        public const long TypeNormal = 1;
        public const long TypeConstantNormal = 2;
        public const long TypeDamage = 3;
        public const long TypeComputeDamage4 = 4;
        public const long TypeResilient = 100;
        public const long TypeSputQiBuDongMing = 999;
        public const long TypeSkill = 9999999;

        /// <summary>
        /// True unless the hit is bounced-back resilience damage.
        /// </summary>
        public static bool NoResilient(long damageType)
        {
            return damageType != TypeResilient;
        }
    }
}
