namespace ETModel
{
    /// <summary>
    /// How far a team preset conflict stops an action: a warning asks for confirmation, the others block it.
    /// </summary>
    public enum TeamPresetConflictSeverity
    {
        // Guessed, from the lightest to the gravest.
        Warning = 1,
        Block = 2,
        Error = 3,
        Fatal = 4,
    }
}
