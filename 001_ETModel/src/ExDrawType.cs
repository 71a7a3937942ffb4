namespace ETModel
{
    /// <summary>
    /// The extra pool a drawn hero belongs to (soul stone pools, draw results). The numbers are guessed.
    /// </summary>
    public enum ExDrawType
    {
        None = 0,
        SS = 1,
        SSS = 2,
        Dimming = 3,
        All = 4,
    }
}
