namespace ETHotfix
{
    /// <summary>
    /// A faction news entry's type. The faction commands write 2 (leadership handed over), 3
    /// (deputy appointed), 4 (deputy removed) and 5 (leader impeached); the elected leader is
    /// guessed to be the first.
    /// </summary>
    public enum CampWarFactionNewsEvent
    {
        LeaderElected = 1,
    }
}
