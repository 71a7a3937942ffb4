using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// Buff kinds the buff rules single out. Shields: the buffs that put a shield on the unit
    /// (UnitShieldData takes damage off them); SpecialShields: those of them that hold only under a
    /// condition (the damage kind, a crit, the target's floor), which are not shown as the plain
    /// shield. Taken from the shield kinds UnitShieldData tells apart.
    /// </summary>
    public static class SpecialBuff
    {
        public static readonly Dictionary<BuffType, string> Shields = new Dictionary<BuffType, string>
        {
            { BuffType.HpShield, "血量护盾" },
            { BuffType.SkyShield, "空中护盾" },
            { BuffType.HighShield, "高处护盾" },
            { BuffType.ChargerShield, "冲锋护盾" },
            { BuffType.TrialMinHpShield, "试炼护盾" },
            { BuffType.MagicShield, "魔法护盾" },
            { BuffType.PhysicsShield, "物理护盾" },
            { BuffType.CritShield, "暴击护盾" },
            { BuffType.Floor1Shield, "一层护盾" },
            { BuffType.Floor2Shield, "二层护盾" },
            { BuffType.Floor3Shield, "三层护盾" },
            { BuffType.FloorShield, "层级护盾" },
        };

        public static readonly Dictionary<BuffType, string> SpecialShields = new Dictionary<BuffType, string>
        {
            { BuffType.MagicShield, "魔法护盾" },
            { BuffType.PhysicsShield, "物理护盾" },
            { BuffType.CritShield, "暴击护盾" },
            { BuffType.Floor1Shield, "一层护盾" },
            { BuffType.Floor2Shield, "二层护盾" },
            { BuffType.Floor3Shield, "三层护盾" },
            { BuffType.FloorShield, "层级护盾" },
        };
    }
}
