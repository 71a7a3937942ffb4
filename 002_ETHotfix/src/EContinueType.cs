namespace ETHotfix
{
    /// <summary>
    /// Kinds of the task append bonuses (Role.UpdateTaskAppendBonus).
    /// </summary>
    public enum EContinueType
    {
        // Guessed from the callers.
        Level = 1,
    }
}
