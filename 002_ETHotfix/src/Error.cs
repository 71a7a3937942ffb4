namespace ETHotfix
{
    /// <summary>
    /// Tip keys of the team preset errors, each key its own name, as ResponseUtil.CommonError takes it.
    /// </summary>
    public static class Error
    {
        public const string Team_Lock = nameof(Team_Lock);
        public const string Team_Query_Null = nameof(Team_Query_Null);
        public const string TeamPreset_InvalidTeamCount = nameof(TeamPreset_InvalidTeamCount);
        public const string TeamPreset_NotFound = nameof(TeamPreset_NotFound);
    }
}
