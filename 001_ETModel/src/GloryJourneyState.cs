namespace ETModel
{
    /// <summary>
    /// 荣耀征途关卡状态 (GloryJourneyInfoExtension.GetState). The numbers are guessed.
    /// </summary>
    public enum GloryJourneyState
    {
        Close = 0,
        View = 1,
        Open = 2,
        Pass = 3,
    }
}
