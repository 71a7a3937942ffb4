namespace ETHotfix
{
    /// <summary>
    /// 余烬纷争职位: a camp war member's post (AreaCampWarMember.Post).
    /// </summary>
    public static class CampWarPost
    {
        // The numbers are the ones the faction commands write: 50 for the leader, 40 for a deputy.
        public const int None = 0;
        public const int Deputy = 40;
        public const int Leader = 50;

        // Guessed: the leader and the deputies command, publish orders and edit the announcement.
        public static bool HasCommandPermission(int post) => post >= Deputy;

        public static bool CanEditAnnouncement(int post) => post >= Deputy;

        public static bool CanPublishFactionOrder(int post) => post >= Deputy;
    }
}
