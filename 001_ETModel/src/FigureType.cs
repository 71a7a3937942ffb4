using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The keys of a role's figure (what others see of it): its bag (FigureInfo) and the copies the
    /// figure, legion and rank services keep.
    /// </summary>
    public static class FigureType
    {
        public const string Name = "n";
        public const string CreateTime = "ct";
        public const string DistId = "dist";
        public const string Level = "lv";
        public const string Icon = "ic";
        public const string Frame = "fr";
        public const string Title = "tt";
        public const string LastOnlineTime = "lon"; // FigureInfo's
        public const string LastOfflineTime = "loff";
        public const string MaxPower = "mpw"; // the key the figure's readers (ranks, legions, friends, the arena) read

        /// <summary>
        /// What a legion shows of a member.
        /// </summary>
        public static readonly IReadOnlyList<string> LegionMemberFigures = new[] { Name, Level, Icon, Frame, Title, MaxPower, LastOnlineTime, LastOfflineTime };

        /// <summary>
        /// The hero (or its power) a role ranks with in a race.
        /// </summary>
        public static string GetRaceHerosStr(int race)
        {
            return "rh" + race;
        }
    }
}
