using System;
using System.Linq;
using System.Reflection;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// What the behaviour-tree nodes offer in their editor drop-downs (the values of the battle's
    /// enums, each under its name), the comparisons their conditions know, and the node checks
    /// that read a running tree.
    /// </summary>
    public static class BehaviourHelper
    {
        internal static PopupValues<int> Of<T>() where T : struct, Enum
        {
            T[] values = (T[])Enum.GetValues(typeof(T));
            return new PopupValues<int>(values.Select(v => Convert.ToInt32(v)).ToArray(), values.Select(v => v.ToString()).ToArray());
        }

        public static readonly PopupValues<int> s_UnitJobType = Of<UnitJob>();
        public static readonly PopupValues<int> s_UnitRaceType = Of<UnitRace>();

        public static PopupValues<int> GetUnitAttribute => Of<UnitAttribute>();
        public static PopupValues<int> FeatureTargets => Of<FeatureTarget>();
        public static PopupValues<int> BuffTypes => Of<BuffType>();
        public static PopupValues<int> EffectPlaces => Of<EffectPlace>();
        public static PopupValues<int> GetUnitAttrTypes => Of<UnitAttr>();

        /// <summary> the buffs a buff node picks from (its SelectType becomes its BuffId) </summary>
        public static PopupValues<int> BuffSelectTypes => BuffTypes;

        /// <summary> whose attack limits a damage (NPDamage.DamageLimitUnit): the tree's unit, the triggering unit, the target </summary>
        public static PopupValues<int> DamageLimitUnit => new PopupValues<int>(new[] { 0, 1, 2 }, new[] { "Self", "Trigger", "Target" });

        /// <summary> the damage types (DamageType's constants) </summary>
        public static PopupValues<int> DamageType
        {
            get
            {
                FieldInfo[] fields = typeof(ETHotfix.DamageType).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(f => f.IsLiteral && f.FieldType == typeof(long)).ToArray();
                return new PopupValues<int>(fields.Select(f => (int)(long)f.GetRawConstantValue()).ToArray(), fields.Select(f => f.Name).ToArray());
            }
        }

        /// <summary> the damage type a damage node gives its damage instead of its release's (NPDamage.DamageKind): DamageType's </summary>
        public static PopupValues<int> DamageKind => DamageType;

        /// <summary> where a skill node puts its position (SkillHelper.CheckPosCheck's cases) </summary>
        public static PopupValues<int> SkillPosCheckType => new PopupValues<int>(new[] { 0, 1, 2, 3, 4, 5 },
            new[] { "None", "MoveX", "SelfLimit", "EnemyLimit", "SelfFieldLimit", "EnemyFieldLimit" });

        /// <summary> the attributes (AttrConfig's keys) a node can name </summary>
        public static PopupValues<string> AttrType
        {
            get
            {
                string[] keys = AttrConfigCategory.Instance.Values.Select(c => c.Key).Where(k => !string.IsNullOrEmpty(k)).ToArray();
                return new PopupValues<string>(keys, keys);
            }
        }

        /// <summary> the comparisons the condition nodes know (NPImpactData.CheckIntValue) </summary>
        public static PopupValues<string> ConditionOpTypes
        {
            get
            {
                string[] ops = { "Equal", "NoEqual", "Greater", "Smaller", "GreaterEqual", "SmallerEqual", "EveryN", "EveryNNext" };
                return new PopupValues<string>(ops, ops);
            }
        }

        public static PopupValues<int> GetMethodTriggerTypes() => Of<MethodTriggerType>();
        public static PopupValues<int> GetUnitRaces() => Of<UnitRace>();
        public static PopupValues<int> GetEffectType() => Of<EffectType>();
        public static PopupValues<int> GetSkillSites() => Of<SkillSite>();
        public static PopupValues<int> GetSkillScope() => Of<SkillScope>();
        public static PopupValues<int> GetSkillAIs() => Of<UnitAI>();
        public static PopupValues<int> GetSkillSorts() => Of<SkillSort>();
        public static PopupValues<int> GetSkillRequire() => Of<SkillRequire>();

        /// <summary>
        /// The kinds of units a feature can aim at (ExtAttrType's names): a feature's key is the kind
        /// and its attribute ("US_Air" + "Damage").
        /// </summary>
        public static PopupValues<string> GetAttrTargets()
        {
            string[] names = Enum.GetNames(typeof(ExtAttrType));
            return new PopupValues<string>(names, names);
        }

        /// <summary> the ExtAttrType of a target kind's name, 0 (None) for any other </summary>
        public static int GetExtAttr(string target)
        {
            return Enum.TryParse(target, out ExtAttrType type) ? (int)type : 0;
        }

        /// <summary>
        /// A node's release condition: 0 none; 1 the release has done skill damage (CauseSkillDamage).
        /// </summary>
        public static bool CheckNodeCond(ETRuntimeTree runtimeTree, int condition)
        {
            switch (condition)
            {
                case 1:
                    DData releaseData = runtimeTree?.GetReleaseData(false);
                    return releaseData != null && releaseData.QueryFix64(TreeDataConstant.CauseSkillDamage) > Fix64.zero;
                default:
                    return true;
            }
        }
    }
}
