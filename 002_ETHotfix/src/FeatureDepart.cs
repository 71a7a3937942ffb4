namespace ETHotfix
{
    /// <summary>
    /// The keys of the feature cards (privilege cards) a role holds (Role.IsInFeatureCard).
    /// </summary>
    public static class FeatureDepart
    {
        // Guessed as the name itself.
        public const string AdsPrivilege = "AdsPrivilege";
        public const string CollectionCard = "CollectionCard";
        public const string ExploreCard = "ExploreCard";
        public const string FantasyCard = "FantasyCard";
        public const string HeroSpiritCard = "HeroSpiritCard";
        public const string RaceDrawCard = "RaceDrawCard";
        public const string RewardBoardCard = "RewardBoardCard";
        public const string ShapeCard = "ShapeCard";
    }
}
