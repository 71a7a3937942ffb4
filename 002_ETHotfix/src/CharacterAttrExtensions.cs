/*
 * Writes a readable dump of a character's main attributes to the error log. Print looks up each
 * attribute by its fixed key, labels it with a caption and appends it through PrintValue.
 * PrintValue skips values equal to the default and prints a bare caption for Fix64.maximum.
 */
using System.Text;
using ETModel;

namespace ETHotfix
{
    public static class CharacterAttrExtensions
    {
        public static void Print(this CharacterAttr unit, int unitId, long unitIID)
        {
            var sb = new StringBuilder();
            sb.AppendLine(
                $"===={SingleComponent<UnitHelper>.Instance.GetName(unitId)}====");
            // Entries are appended without separators or line breaks, so all the values after the
            // header form a single line such as "(caption:value)(caption:value)".
            PrintValue(sb, "生命", unit.Get("Hp"));
            PrintValue(sb, "物理攻击", unit.Get("Atn"));
            PrintValue(sb, "魔法攻击", unit.Get("Int"));
            PrintValue(sb, "物理防御", unit.Get("Def"));
            PrintValue(sb, "魔法防御", unit.Get("Res"));
            PrintValue(sb, "命中值", unit.Get("HitValue"));
            PrintValue(sb, "命中率", unit.Get("Hit"));
            PrintValue(sb, "闪避值", unit.Get("DodgeValue"));
            PrintValue(sb, "闪避率", unit.Get("Dodge"));
            PrintValue(sb, "攻速", unit.Get("AtkSpeed"));
            PrintValue(sb, "物理伤害减免", unit.Get("AtnReduce"));
            PrintValue(sb, "魔法伤害减免", unit.Get("IntReduce"));
            PrintValue(sb, "暴击", unit.Get("Crit"));
            PrintValue(sb, "抗暴", unit.Get("CritResist"));
            PrintValue(sb, "暴击伤害", unit.Get("CritDamage"));
            PrintValue(sb, "伤害加成", unit.Get("Damage"));
            PrintValue(sb, "对空中怪物伤害加成", unit.Get("ToAirDamage"));
            PrintValue(sb, "对地面怪物伤害加成", unit.Get("ToLandDamage"));
            PrintValue(sb, "对BOSS怪物伤害加成", unit.Get("BossDamage"));
            PrintValue(sb, "对玩家伤害加成", unit.Get("LadderDamage"));
            PrintValue(sb, "治疗效果", unit.Get("Cure"));
            PrintValue(sb, "护盾效果", unit.Get("ShieldPercent"));
            PrintValue(sb, "物理穿透", unit.Get("DefThrough"));
            PrintValue(sb, "魔法穿透", unit.Get("ResThrough"));
            Log.Error(sb.ToString());
            sb.Clear();
        }

        static void PrintValue(StringBuilder sb, string tip, Fix64 value, bool isPercent = false, Fix64 defaultValue = default)
        {
            // No caller here passes defaultValue, so it stays default(Fix64), and any attribute
            // equal to that default is left out entirely.
            if (value == defaultValue)
            {
                return;
            }
            // Fix64.maximum prints only the caption, without a number.
            if (value == Fix64.maximum)
            {
                sb.Append($"({tip})");
            }
            else
            {
                sb.Append($"({tip}:{value})");
            }

            // isPercent only appends a % sign after the closing parenthesis; the value itself is
            // not rescaled.
            if (isPercent)
            {
                sb.Append("%");
            }
        }
    }
}
