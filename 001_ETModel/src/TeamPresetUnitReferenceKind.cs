namespace ETModel
{
    /// <summary>
    /// What a unit referenced by a team preset snapshot is: a hero or a component (part).
    /// </summary>
    public enum TeamPresetUnitReferenceKind
    {
        // Guessed.
        None = 0,
        Hero = 1,
        Component = 2,
    }
}
