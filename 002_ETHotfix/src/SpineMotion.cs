namespace ETHotfix
{
    /// <summary>
    /// The animation names a unit plays (shown by the client only); each is its own name.
    /// </summary>
    public static class SpineMotion
    {
        public const string Attack = "Attack";
        public const string Attack2 = "Attack2";
        public const string Die = "Die";
        public const string Die2 = "Die2";
        public const string Idle = "Idle";
        public const string Idle1_Idle2 = "Idle1_Idle2";
        public const string Idle2 = "Idle2";
        public const string Idle2_Idle1 = "Idle2_Idle1";
        public const string Skill2 = "Skill2";
        public const string Skill3 = "Skill3";
    }
}
