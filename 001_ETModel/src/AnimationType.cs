namespace ETModel
{
    /// <summary>
    /// What a tween animates (position, scale, height...). The server moves every kind the same
    /// way, evenly from From to To. Numbered in order: a guess.
    /// </summary>
    public enum AnimationType
    {
        Linear = 0,
        Position = 1,
        Scale = 2,
        ScaleY = 3,
        Y = 4,
    }
}
