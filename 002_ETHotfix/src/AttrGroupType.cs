namespace ETHotfix
{
    /// <summary>
    /// Kinds of the groups a battle field sets on a camp or team (home guard, job trial, themes, the hotfix group). The numbers are a guess, clear of the other group ids.
    /// </summary>
    public static class AttrGroupType
    {
        public const int HomeGuard = 201;
        public const int HomeGuardBuff = 202;
        public const int HomeGuardEquip = 203;
        public const int Hotfix = 204;
        public const int JobTrial = 205;
        public const int ThemeBattleKuroshio = 206;
    }
}
