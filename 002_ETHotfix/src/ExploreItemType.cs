using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// What an explore row yields (ExploreConfig.Type): the product types and the special items.
    /// </summary>
    public static class ExploreItemType
    {
        public const int Gold = (int)ExploreConfig.ProductType.Gold;
        public const int Exp = (int)ExploreConfig.ProductType.Exp;
        public const int UnitExp = (int)ExploreConfig.ProductType.UnitExp;
        public const int Dust = (int)ExploreConfig.ProductType.Dust;
        // Guessed, after the product types.
        public const int Chest = 5;
        public const int StardustGredl = 6;
        public const int SideShow = 7;
        public const int IceSnowEvent = 8;
        public const int SpringOutingEvent = 9;

        // The privilege attributes are guessed after the Explore* profits of RoleExtension.
        private static readonly Dictionary<int, string> s_DoubleAttribs = new Dictionary<int, string>
        {
            { Gold, "ExploreGoldDouble" },
            { Exp, "ExploreExpDouble" },
            { UnitExp, "ExploreUnitExpDouble" },
            { Dust, "ExploreDustDouble" },
        };

        /// <summary>
        /// The privilege attribute (Role.GetProfit) that is the chance of doubling a type's yield,
        /// null for a type without one.
        /// </summary>
        public static string GetDoubleAttrib(int type)
        {
            return s_DoubleAttribs.TryGetValue(type, out string attrib) ? attrib : null;
        }
    }
}
