namespace ETModel
{
    /// <summary>
    /// The kind of a title a role holds: a Metadata title is shown but grants no bonus.
    /// </summary>
    public enum AppellationType
    {
        // Guessed.
        Normal = 0,
        Metadata = 1,
    }
}
