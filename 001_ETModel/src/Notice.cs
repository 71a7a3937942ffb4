namespace ETModel
{
    /// <summary>
    /// What an action on a role leaves to be done when it ends (Role.SetActionDirty, read once by
    /// RoleExtension.FlushDirtyAction), and why a member leaves a legion. The numbers are guessed
    /// but for Notice_ZoneHeroPower (ProfileExtension sets 2 for it); a hero power of a race is
    /// Notice_HeroPower + the race.
    /// </summary>
    public enum Notice
    {
        Notice_MaxPower = 1,
        Notice_ZoneHeroPower = 2,
        Notice_Pvp = 3,
        Notice_TeamPower = 4,
        Notice_Mail_Deleted = 5,
        Notice_HeroPower_Other = 6,
        Notice_HeroPower = 100,

        Initiative = 1000,
        Kickout = 1001,
    }
}
