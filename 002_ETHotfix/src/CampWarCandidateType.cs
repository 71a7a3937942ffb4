namespace ETHotfix
{
    /// <summary>
    /// A camp war member's candidacy (AreaCampWarMember.CandidateType): 0 for none, the member's No
    /// for a seeded candidate, 9 for one who applied.
    /// </summary>
    public static class CampWarCandidateType
    {
        public static bool IsCandidate(int type) => type > 0;
    }
}
