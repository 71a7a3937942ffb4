/*
 * Integer codes for the three emblem recast types: common, rare, epic.
 */
namespace ETHotfix {
    public class EmblemResetType
    {
        public const int Common = 0; // 普通重铸
        public const int Rare = 1;   // 珍贵重铸
        public const int Epic = 2;   // 史诗重铸
    }
}
