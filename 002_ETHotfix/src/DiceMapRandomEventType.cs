namespace ETHotfix
{
    /// <summary>
    /// The events of a match map's tiles (values guessed from the callers: counted from 1, 0 for none).
    /// </summary>
    public enum DiceMapRandomEventType
    {
        None = 0,
        /// <summary>
        /// 心灵
        /// </summary>
        BeginMind = 1,
        /// <summary>
        /// 暴食
        /// </summary>
        BeginGluttony = 2,
    }
}
