namespace ETHotfix
{
    /// <summary>
    /// Whose attribute a behaviour-tree node reads: the one hit (Victim) or the skill's releaser. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum TargetType
    {
        Victim = 0,
        Releaser = 1,
        // The task condition of the trial runs finished (RoleExtension's 1058, read from record 1531).
        TrialFinishCount = 1058,
    }
}
