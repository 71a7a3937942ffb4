namespace ETHotfix
{
    /// <summary>
    /// Main types of the custom buff values (ComposeBattleAttr.Type) that have a name; the callers
    /// pass the others as plain numbers (1, 5 to 10).
    /// </summary>
    public enum BuffMainType
    {
        // Guessed: a number the plain callers don't use.
        TargetDamage = 2,
    }
}
