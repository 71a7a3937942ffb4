namespace ETModel
{
    /// <summary>
    /// 军团权限: what a post may do in its legion (Legion.IsPermit). The numbers are guessed.
    /// </summary>
    public enum Privilege
    {
        Settings = 1,
        Join = 2,
        Kickout = 3,
        AppointVice = 4,
        Rename = 5,
        SetIcon = 6,
        Notice = 7,
        LegionCupChooseTeam = 8,
    }
}
