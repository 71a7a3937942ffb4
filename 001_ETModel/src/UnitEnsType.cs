namespace ETModel
{
    /// <summary>
    /// Where a hero (UnitEns.Type) comes from: the player's own army or a lent one (trial, secret map...).
    /// The numbers are guessed.
    /// </summary>
    public enum UnitEnsType
    {
        None = 0,
        Army = 1,
        HeroPoetry = 2,
        HomeGuard = 3,
        Maze = 4,
        SecretMap = 5,
        ThemeHero = 6,
        Trial = 7,
        Tutorial = 8,
    }
}
