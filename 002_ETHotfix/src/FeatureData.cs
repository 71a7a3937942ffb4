/*
 * Holds one configurable attribute entry for the behaviour-tree editor and turns it into a
 * per-target key and value at run time. Editor attributes refer by name to the getter properties
 * and handler methods below. The Conditional getters decide which fields are shown, the Popup
 * sources fill the choice lists, and the ChangeTrigger handlers rebuild Key whenever the target,
 * type or ability choice changes. At run time RefreshFeature must be called before FinalKey and
 * FinalValue are read; it derives them from Key, Value and the release data for one specific pair
 * of units.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    public class FeatureData
    {
        /// <summary>
        /// When true, the Values list is shown and the single Value and Upper fields are hidden,
        /// because GetIsValue then reports true.
        /// </summary>
        [CustomLabel("是否数组")] public bool IsArray = false;
        
        /// <summary>
        /// Prefixed to SelectType when Key is rebuilt. Changes go through OnTargetSelected, which
        /// leaves Key alone while it is "CustomBuff".
        /// </summary>
        [CustomLabel("可选目标")]
        [Popup("GetAttrTargets", true)]
        [ChangeTrigger("OnTargetSelected")]
        public string SelectTarget = "";

        /// <summary>
        /// Shares the target list and change handler with SelectTarget, so changing it also
        /// rebuilds Key, but from SelectTarget and SelectType rather than from this field.
        /// </summary>
        [NPBehave.CustomLabel("对应目标类型")] [Popup("GetAttrTargets", true)] [ChangeTrigger("OnTargetSelected")]
        public string MatchTarget = "";

        /// <summary>
        /// Any value above zero makes the next OnChange empty Key instead of building it, so an
        /// ability choice overrides the target and type selections.
        /// </summary>
        [NPBehave.CustomLabel("可选能力")]
        [Popup(new int[]
        {
            0, 4, 10001, 10002, 1, 10011
        }, new string[]
        {
            "无", "瞬移", "攻击位置", "对XX伤害加成", "！废弃能力！", "转移伤害"
        })]
        [ChangeTrigger("OnAbilitySelected")]
        public int SelectAbility = 0;

        /// <summary>
        /// Decides which value fields appear: -1 reveals CustomFeature, and any value other than 0,
        /// 1001 and 1002 reveals PercentValue and hides Value and Upper.
        /// </summary>
        [NPBehave.CustomLabel("基于目标属性")]
        [NPBehave.Popup(new[] {0, -1, -2, 1, 4, 5, 2, 6, 7, 1000, 1001, 1002}, new string[]
            {"无", "自定义属性", "当前属性", "生命", "物攻", "法攻", "攻击", "物防", "魔防", "品质", "释放技能主ID", "释放技能ID"})]
        public int FromType = 0;
        
        /// <summary>
        /// When this is 1, RefreshFeature prefixes the receiving unit's floor name to Key; 2 has no
        /// case there, so it behaves like 0.
        /// </summary>
        [NPBehave.CustomLabel("实时属性名")]
        [NPBehave.Popup(new[] {0, 1, 2}, new[] {"无", "目标层数", "目标列数"})]
        public int RealKeyType = 0;

        /// <summary>
        /// When this is 1, RefreshFeature takes FinalValue from the release's CauseSkillDamage
        /// entry instead of from Value.
        /// </summary>
        [NPBehave.CustomLabel("实时值类型")]
        [NPBehave.Popup(new[] {0, 1}, new[] {"无", "造成伤害"})]
        public int RealValueType = 0;

        /// <summary>
        /// Shown only while Key is exactly "CustomBuff" (see GetCustomDamageType).
        /// </summary>
        [NPBehave.CustomLabel("组合效果类型")]
        [NPBehave.Conditional("GetCustomDamageType", NPBehave.BoolTest.ShowIfTrue)]
        [NPBehave.Popup("GetComposeTypes", true)]
        public int CustomDamageMainType = 0;

        /// <summary>
        /// Choosing 104 or 108 reveals CustomComposeKey; choosing 104, 105 or 108 reveals Limit.
        /// </summary>
        [NPBehave.CustomLabel("组合条件类型")]
        [NPBehave.Conditional("GetCustomDamageType", NPBehave.BoolTest.ShowIfTrue)]
        [NPBehave.Popup("GetComposeCondtionTypes", true)]
        public int CustomDamageType = 0;

        [NPBehave.CustomLabel("组合键")]
        [NPBehave.Conditional("GetIsCustomComposeKey", NPBehave.BoolTest.ShowIfTrue)]
        public string CustomComposeKey;

        [NPBehave.CustomLabel("数值")]
        [NPBehave.Conditional("GetIsValue", NPBehave.BoolTest.ShowIfFalse)]
        public float Value;

        [NPBehave.CustomLabel("组合限制")]
        [NPBehave.Conditional("GetIsCustomComposeLimit", NPBehave.BoolTest.ShowIfTrue)]
        public float Limit;

        /// <summary>
        /// Any entry with Upper above zero makes NPFeature.AddAttr treat the whole list as
        /// custom-keyed, so it is stored under a skill-derived key instead of the shared default
        /// key.
        /// </summary>
        [NPBehave.CustomLabel("上限(如有就都有）")]
        [NPBehave.Conditional("GetIsValue", NPBehave.BoolTest.ShowIfFalse)]
        public float Upper;

        [CustomLabel("自定义属性名")]
        [NPBehave.Conditional("GetIsFormCustomFeature", NPBehave.BoolTest.ShowIfTrue)]
        public string CustomFeature;

        [NPBehave.CustomLabel("比例%")]
        [NPBehave.Conditional("GetIsPercent", NPBehave.BoolTest.ShowIfTrue)]
        public float PercentValue;

        public PopupValues<string> GetAttrTargets => BehaviourHelper.GetAttrTargets();

        /// <summary>
        /// Also stops OnTargetSelected from rebuilding Key, so a target chosen after "CustomBuff"
        /// keeps that key.
        /// </summary>
        public bool GetCustomDamageType => Key == "CustomBuff";

        [CustomLabel("属性名")]
        public string Key;
        
        [CustomLabel("子ID")]
        public int SubId;

        public PopupValues<int> GetComposeTypes => ComposeBattleAttrHelper.GetTypes;

        public PopupValues<int> GetComposeCondtionTypes => ComposeBattleAttrHelper.GetConditionTypes;

        public bool GetIsCustomComposeKey => CustomDamageType == 104 || CustomDamageType == 108;
        
        /// <summary>
        /// True hides Value and Upper, because a list of values or a percentage replaces them.
        /// Example: IsArray false with FromType 0 gives false, so Value and Upper are shown.
        /// </summary>
        public bool GetIsValue => IsArray || GetIsPercent;

        public bool GetIsCustomComposeLimit => CustomDamageType == 104 || CustomDamageType == 108 || CustomDamageType == 105;

        public bool GetIsFormCustomFeature => FromType == -1;

        public bool GetIsPercent => FromType != 0 && FromType != 1001 && FromType != 1002;

        public bool GetIsArray => IsArray;
        
        /// <summary>
        /// The handlers below are invoked by name through ChangeTrigger attributes with the old and
        /// new choice; a choice equal to the previous one is ignored.
        /// </summary>
        void OnTypeSelected(string from, string to)
        {
            if (from == to) return;
            OnChange();
        }

        void OnAbilitySelected(int from, int to)
        {
            if (from == to) return;
            OnChange();
        }

        /// <summary>
        /// Rebuilds Key from the current selections. Example: an empty SelectTarget with SelectType
        /// "HpPercent" gives Key "HpPercent". An empty SelectType leaves Key as it was.
        /// </summary>
        void OnChange()
        {
            if (SelectAbility > 0)
            {
                Key = String.Empty;
                return;
            }

            if (!String.IsNullOrEmpty(SelectTarget) && !SelectTarget.StartsWith("-",StringComparison.Ordinal))
            {
                if (!String.IsNullOrEmpty(SelectType))
                {
                    Key = SelectTarget + SelectType;
                }

                return;
            }

            if (!String.IsNullOrEmpty(SelectType))
            {
                Key = SelectTarget + SelectType;
            }
        }

        void OnTargetSelected(string from, string to)
        {
            if (GetCustomDamageType)
            {
                return;
            }

            OnTypeSelected(from, to);
        }
        
        /// <summary>
        /// Set only by RefreshFeature, so they reflect the last from/to pair it was called with;
        /// NPFeature.AddAttr refreshes every entry before applying it.
        /// </summary>
        public string FinalKey { get; private set; }
        public Fix64 FinalValue { get; private set; }

        public void RefreshFeature(DData releaseData, SubUnit from, SubUnit to)
        {
            // Starts from the editor key, so any RealKeyType other than 1 uses Key unchanged.
            FinalKey = Key;
            switch (RealKeyType)
            {
                case 1:
                    // Prefixes the enum name of the receiving unit's floor. Example: a floor named
                    // F with Key "Damage" gives "FDamage".
                    FinalKey = ((UnitFloor) to.UnitData.Floor).ToString() + Key;
                    return;
            }
            switch (RealValueType)
            {
                case 1:
                    // A missing release record counts as zero damage.
                    Fix64 dmg = releaseData?.QueryInt("CauseSkillDamage") ?? Fix64.zero;
                    // A positive Value scales the damage by Value / Fix64.hundred, e.g. 400 damage
                    // with Value 25 gives 400 × 25 / Fix64.hundred. A zero or negative Value
                    // passes the damage through unchanged.
                    FinalValue = Value > 0 ? dmg * Value / Fix64.hundred : dmg;
                    break;
                default:
                    FinalValue = (Fix64) Value;
                    break;
            }
        }

        /// <summary>
        /// The first option is the empty string, so choosing it leaves Key untouched in OnChange;
        /// choosing "CustomBuff" turns on the compose fields.
        /// </summary>
        [CustomLabel("可选类型")]
        [NPBehave.Popup(new[]
        {
            "",
            "HpPercent",
            "AtnPercent",
            "IntPercent",
            "AtkPercent",
            "DefPercent",
            "ResPercent",
            "DefendPercent",
            "Damage",
            "DamageReduce",
            "AtkSpeed",
            "ShieldPercent",
            "AtkShieldDamage",
            "AtkArmorDamage",
            "CureTarget",
            "DazeDamage",
            "BurnDamage",
            "FrozenDamage",
            "SlowDamage",
            "BleedDamage",
            "Crit",
            "RealDamage",
            "CustomBuff",
            "LowHpSelfDamage",
            "LowHpSelfDamage",
            "LowHpDamage",
            "HighHpDamage",
            "LowDistDamage",
            "HighDistDamage"
        }, new[]
        {
            "自定义",
            "增加生命比例",
            "增加物攻比例",
            "增加法攻比例",
            "增加攻击比例",
            "增加物防比例",
            "增加魔防比例",
            "增加防御比例",
            "增加伤害比例",
            "增加伤害减免比例",
            "增加攻速比例",
            "护盾百分比加成",
            "攻击护盾增伤",
            "攻击装甲增伤",
            "治愈效果增强",
            "对眩晕单位伤害比例",
            "对灼烧单位伤害比例",
            "对冰冻单位伤害比例",
            "对减速单位伤害比例",
            "对流血单位伤害比例",
            "暴击率",
            "实时伤害",
            "组合属性",
            "自身血量低于[X],伤害加成",
            "自身血量高于[X]，伤害加成",
            "目标血量低于[X],伤害加成",
            "目标血量高于[X]，伤害加成",
            "目标距离近于[X]，伤害加成",
            "目标距离远于[X]，伤害加成"
        })]
        [ChangeTrigger("OnTypeSelected")]
        public string SelectType = "";

        /// <summary>
        /// Shown only when IsArray is true; RefreshFeature does not read it.
        /// </summary>
        [NPBehave.Conditional("GetIsArray", NPBehave.BoolTest.ShowIfTrue)]
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "数值列表")]
        public FloatList Values = new FloatList();
    }
}
