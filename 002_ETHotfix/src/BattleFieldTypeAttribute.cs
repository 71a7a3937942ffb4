/*
 * Tags a class, and only a class, with one BattleType, which is stored when the attribute is built
 * and read back through Type.
 */
using System;

namespace ETHotfix
{
    /// <summary>
    /// 战场类所对应的战斗类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BattleFieldTypeAttribute : Attribute
    {
        /// <summary>
        /// Get-only, so the type never changes after construction.
        /// </summary>
        public BattleType Type { get; }

        public BattleFieldTypeAttribute(BattleType type)
        {
            Type = type;
        }
    }
}
