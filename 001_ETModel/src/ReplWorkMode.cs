namespace ETModel
{
    /// <summary>
    /// What a REPL line that no command provider takes runs as.
    /// </summary>
    public enum ReplWorkMode
    {
        /// <summary>Roslyn script.</summary>
        Default = 0,

        /// <summary>Reflection expression over public members.</summary>
        Reflection = 1,

        /// <summary>Reflection expression over public and non-public members.</summary>
        ReflectionNonPublic = 2,

        /// <summary>Command providers only (the Hotfix ReplComponent's sessions).</summary>
        Hotfix = 3,
    }
}
