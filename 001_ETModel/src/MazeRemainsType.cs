namespace ETModel
{
    /// <summary>
    /// What a maze relic does (MazeRemainsConfig.Achieve): Cure heals the surviving heroes after a win. The number is a guess.
    /// </summary>
    public enum MazeRemainsType
    {
        Cure = 1,
    }
}
