namespace ETHotfix
{
    /// <summary>
    /// 技能目标选择方式定义
    /// </summary>
    public class SelectorType
    {
        /// <summary>
        /// 通用的选择方式
        /// </summary>
        public static string Common = "Common";

        /// <summary>
        /// 不选择目标
        /// </summary>
        public static string None = "None";

        /// <summary>
        /// 选择自身
        /// </summary>
        public static string Self = "Self";
        
        /// <summary>
        /// 选择指令目标
        /// </summary>
        public static string EnemyHero = "EnemyHero";
        
        /// <summary>
        /// 单体守护
        /// </summary>
        public static string Protect = "Protect"; 

    }
}
