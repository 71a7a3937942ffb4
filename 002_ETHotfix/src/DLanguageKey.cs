namespace ETHotfix
{
    /// <summary>
    /// Error keys of the client's language table under the names the camp war's area commands use;
    /// each key is its own name, as the other camp war commands write it out ("CampWar_NotInBattle").
    /// </summary>
    public static class DLanguageKey
    {
        public const string CampWar_NotInBattle = nameof(CampWar_NotInBattle);
        public const string CampWar_NotAssigned = nameof(CampWar_NotAssigned);
        public const string CampWar_CityInvalid = nameof(CampWar_CityInvalid);
        public const string CampWar_AttackTokenLack = nameof(CampWar_AttackTokenLack);
        public const string CampWar_MoveTokenLack = nameof(CampWar_MoveTokenLack);
    }
}
