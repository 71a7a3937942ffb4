namespace ETHotfix
{
    /// <summary>
    /// Keys of a running behaviour tree's data that steer its nodes (the impact target, pending traversals). Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class BTConstant
    {
        public const string ImpactTarget = "ImpactTarget";
        public const string TraverseTaskCount = "TraverseTaskCount";
    }
}
