namespace ETHotfix
{
    /// <summary>
    /// The type of a unit of the role (UnitEns.Type): the role itself.
    /// </summary>
    public enum RoleType
    {
        // Guessed from the callers.
        Role = 1,
    }
}
