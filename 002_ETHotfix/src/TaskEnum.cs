namespace ETHotfix
{
    /// <summary>
    /// Extra message types (Role.AddExtraMessage) of tasks.
    /// </summary>
    public static class TaskEnum
    {
        // Guessed, after ExtraMessageType's.
        public const int EngramForgeTargetPromote = 123;
    }
}
