/*
 * Marks a battle-args class with one battle kind it serves; a class can carry the attribute
 * several times, once per kind.
 */
using System;

namespace ETHotfix
{
    /// <summary>
    /// 战斗参数类所服务的战斗种类, 一个参数类可服务多个种类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BattleKindAttribute : Attribute
    {
        public BattleKind Kind { get; }

        public BattleKindAttribute(BattleKind kind)
        {
            Kind = kind;
        }
    }
}
