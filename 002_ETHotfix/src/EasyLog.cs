namespace ETHotfix
{
    /// <summary>
    /// The codes of the operation log records (DA, LogUtil): per record kind, its enums.
    /// </summary>
    public static class EasyLog
    {
        // Avatar is 10 as ItemType numbers it (the callers compare the two); the rest are guessed.
        public static class LogUnit
        {
            public enum TypeAction
            {
                UnitUpQuality = 1,
            }
        }

        public static class LogFigure
        {
            public enum FigureType
            {
                Icon = 1,
                Frame = 2,
                Bubble = 3,
            }

            public enum General
            {
                Get = 1,
            }
        }

        public static class LogEquip
        {
            public enum OpenWayType
            {
                Other = 0,
                EquipCompose = 1,
            }
        }

        public static class LogItem
        {
            public enum ItemType
            {
                Avatar = 10,
            }
        }

        public static class LogAvatar
        {
            public enum ClothesType
            {
                Head = 1,
            }
        }
    }
}
