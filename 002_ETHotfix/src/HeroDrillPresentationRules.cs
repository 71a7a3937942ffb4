/*
 * Checks and applies the per-camp presentation rules attached to hero drill items. Validate first
 * checks the item's playback window, then each rule object in SelfRules and then EnemyRules. It
 * checks allowed keys and numeric ranges, that referenced unit, skill and buff ids exist in their
 * config categories, that rule selectors do not overlap, and that BuffIID is unique within a rule.
 * It stops at the first failure and returns its message through error. At run time, Match picks
 * the first rule whose selector fits a unit, and AllowsSkill applies that rule's skill switches.
 * SameRules and Same compare rule trees structurally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class HeroDrillPresentationRules
    {
        /// <summary>
        /// Names are wrapped in bars so that CheckKeys can search for "|key|" and match whole names
        /// only; for example "|Slot|" is found but "|Slo|" is not.
        /// </summary>
        private const string RuleKeys = "|UnitId|Slot|IncludeSummons|EnabledSkills|DisabledSkills|DisableSkills|DisableAttack|InitialCooldown|InitialHpPercent|Buffs|";
        private const string BuffKeys = "|BuffId|BuffIID|Value|Duration|CheckTime|DelayTime|MaxCount|OnceCount|";
        public static bool Validate(HeroDrillItemConfig item, out string error)
        {
            if (item == null) return Fail("演示配置不能为空", out error);
            if (!ValidatePlaybackStart(item.PlaybackStartTime, item.Duration, out error)) return false;
            // Because of short-circuiting, EnemyRules is checked only when SelfRules passes; any
            // exception thrown while reading either camp becomes the error text.
            try { return Validate(item.SelfRules, "SelfRules", out error) && Validate(item.EnemyRules, "EnemyRules", out error); }
            catch (Exception exception) { return Fail("演示规则解析失败: " + exception.Message, out error); }
        }
        /// <summary>
        /// Duration must be 1..120 and start must be below it; for example, Duration 30 accepts
        /// start 0..29 and rejects 30.
        /// </summary>
        public static bool ValidatePlaybackStart(int start, int duration, out string error)
        {
            error = null; return duration > 0 && duration <= 120 && start >= 0 && start < duration ||
                Fail("PlaybackStartTime 必须为 0..Duration-1 的整数秒；Duration 必须为 1..120 秒", out error);
        }
        public static bool Validate(DData[] rules, string camp, out string error)
        {
            // A missing rule array is valid, since it simply means no rules.
            error = null; if (rules == null) return true;
            for (int i = 0; i < rules.Length; i++)
            {
                DData rule = rules[i]; string path = camp + "[" + i + "]"; if (rule == null) return Fail(path + " 必须是对象", out error);
                // Each helper passes when its key is absent, so every field is optional here; the
                // chain stops at the first helper that sets error.
                if (!CheckKeys(rule, RuleKeys, path, out error) || !Integer(rule, "UnitId", 1, int.MaxValue, path, out error) || !Integer(rule, "Slot", 1, int.MaxValue, path, out error) ||
                    !Boolean(rule, "IncludeSummons", path, out error) || !Boolean(rule, "DisableSkills", path, out error) || !Boolean(rule, "DisableAttack", path, out error) ||
                    !Number(rule, "InitialCooldown", 0, 120, path, out error) || !Number(rule, "InitialHpPercent", 0, 100, path, out error) || !Skills(rule, "EnabledSkills", path, out error) || !Skills(rule, "DisabledSkills", path, out error)) return false;
                // A UnitId of 0 or a missing UnitId skips the existence check and acts as a
                // wildcard.
                int unitId = rule.QueryInt("UnitId", 0); if (unitId > 0 && !UnitConfigCategory.Instance.Contains(unitId)) return Fail(path + ".UnitId 不存在: " + unitId, out error);
                // Overlap must hold on both UnitId and Slot, with 0 or absent acting as a
                // wildcard. For example, {UnitId 5} and {UnitId 5, Slot 2} overlap and fail, while
                // {UnitId 5} and {UnitId 6} do not. This keeps Match's first-match result
                // unambiguous.
                for (int j = 0; j < i; j++) if (Overlap(rule.QueryInt("UnitId", 0), rules[j].QueryInt("UnitId", 0)) && Overlap(rule.QueryInt("Slot", 0), rules[j].QueryInt("Slot", 0))) return Fail(path + " 与第 " + j + " 条规则选择范围重叠", out error);
                if (!rule.ContainsKey("Buffs")) continue;
                // Each raw element is checked to be an object before QueryDataArray converts the
                // list, so a wrong element type gets an indexed message.
                IList rawBuffList = rule["Buffs"] as IList; if (rawBuffList == null) return Fail(path + ".Buffs 必须是数组", out error);
                for (int rawBuff = 0; rawBuff < rawBuffList.Count; rawBuff++)
                    if (!(rawBuffList[rawBuff] is DData)) return Fail(path + ".Buffs[" + rawBuff + "] 必须是对象", out error);
                DData[] buffs = rule.QueryDataArray("Buffs", false); if (buffs == null) return Fail(path + ".Buffs 必须是对象数组", out error);
                for (int b = 0; b < buffs.Length; b++)
                {
                    DData buff = buffs[b]; string bp = path + ".Buffs[" + b + "]"; if (buff == null) return Fail(bp + " 必须是对象", out error);
                    if (!CheckKeys(buff, BuffKeys, bp, out error) || !Integer(buff, "BuffId", 1, int.MaxValue, bp, out error) || !Integer(buff, "BuffIID", 1, int.MaxValue - 1, bp, out error) ||
                        !Number(buff, "Value", -1000000000, 1000000000, bp, out error) || !Number(buff, "Duration", 0, 120, bp, out error) || !Number(buff, "CheckTime", 0, 120, bp, out error) ||
                        !Number(buff, "DelayTime", 0, 120, bp, out error) || !Integer(buff, "MaxCount", 0, 1000000, bp, out error) || !Integer(buff, "OnceCount", 0, 1000000, bp, out error)) return false;
                    // Integer accepts a missing BuffId, so this line enforces that it is present
                    // and listed in UnitBuffConfig.
                    if (!buff.ContainsKey("BuffId") || !UnitBuffConfigCategory.Instance.Contains(buff.QueryInt("BuffId", 0))) return Fail(bp + ".BuffId 必填且必须存在于 UnitBuffConfig", out error);
                    // BuffIID is optional, but when present it is compared as a long against every
                    // earlier buff in the same rule.
                    if (buff.ContainsKey("BuffIID")) for (int previous = 0; previous < b; previous++) if (buffs[previous].ContainsKey("BuffIID") && buffs[previous].QueryLong("BuffIID", 0) == buff.QueryLong("BuffIID", 0)) return Fail(bp + ".BuffIID 在同一规则中重复", out error);
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the first rule in array order that fits, or null. A summon matches only rules
        /// whose IncludeSummons is true, and a missing UnitId or Slot matches any value.
        /// </summary>
        public static DData Match(DData[] rules, int unitId, int slot, bool summon)
        {
            if (rules == null) return null;
            for (int i = 0; i < rules.Length; i++)
            {
                DData rule = rules[i]; if (rule == null || summon && !rule.QueryBoolean("IncludeSummons", false) ||
                    rule.ContainsKey("UnitId") && rule.QueryInt("UnitId", 0) != unitId ||
                    rule.ContainsKey("Slot") && rule.QueryInt("Slot", 0) != slot) continue;
                return rule;
            }
            return null;
        }
        /// <summary>
        /// A null rule allows every skill, and DisableSkills blocks them all. DisabledSkills blocks
        /// a listed id or mainId. Once an EnabledSkills key exists, only listed ids pass, so an
        /// empty EnabledSkills blocks every skill.
        /// </summary>
        public static bool AllowsSkill(DData rule, int id, int mainId)
        {
            if (rule == null) return true; if (rule.QueryBoolean("DisableSkills", false)) return false;
            if (Contains(rule.QueryIntArray("DisabledSkills", false), id, mainId)) return false;
            return !rule.ContainsKey("EnabledSkills") || Contains(rule.QueryIntArray("EnabledSkills", false), id, mainId);
        }
        /// <summary>
        /// A skill counts as listed if either its own id or its mainId appears.
        /// </summary>
        private static bool Contains(int[] values, int id, int mainId) { if (values == null) return false; for (int i = 0; i < values.Length; i++) if (values[i] == id || values[i] == mainId) return true; return false; }
        private static bool Skills(DData data, string key, string path, out string error)
        {
            // Each element is wrapped in a temporary DData under "id", so the Integer range check
            // can be reused; ids must be at least 1 and resolvable in UnitSkillConfigCategory.
            error = null; if (!data.ContainsKey(key)) return true; IList rawSkills = data[key] as IList; if (rawSkills == null) return Fail(path + "." + key + " 必须是技能 ID 数组", out error);
            for (int i = 0; i < rawSkills.Count; i++) { DData item = new DData("id", rawSkills[i]); if (!Integer(item, "id", 1, int.MaxValue, path + "." + key, out error)) return false;
                if (UnitSkillConfigCategory.Instance.GetSkill(item.QueryInt("id", 0)) == null) return Fail(path + "." + key + " 技能不存在: " + item.QueryInt("id", 0), out error); }
            return true;
        }
        /// <summary>
        /// Every key present must be in the allowed list; a missing key is never an error here.
        /// </summary>
        private static bool CheckKeys(DData data, string keys, string path, out string error) { foreach (string key in data.Keys) if (keys.IndexOf("|" + key + "|", StringComparison.Ordinal) < 0) return Fail(path + " 未知字段: " + key, out error); error = null; return true; }
        /// <summary>
        /// Only a real bool value passes, so a string such as "true" is rejected.
        /// </summary>
        private static bool Boolean(DData data, string key, string path, out string error) { error = null; return !data.ContainsKey(key) || data[key] is bool || Fail(path + "." + key + " 必须是 true/false", out error); }
        /// <summary>
        /// Runs the range check first, then requires a whole value; for example, 3.0 passes and 2.5
        /// fails.
        /// </summary>
        private static bool Integer(DData data, string key, double min, double max, string path, out string error) { if (!Number(data, key, min, max, path, out error)) return false; return !data.ContainsKey(key) || data.QueryDouble(key, 0) == Math.Floor(data.QueryDouble(key, 0)) || Fail(path + "." + key + " 必须是整数", out error); }
        private static bool Number(DData data, string key, double min, double max, string path, out string error)
        {
            error = null; if (!data.ContainsKey(key)) return true; object raw = data[key];
            // Only the listed numeric runtime types are accepted, so a numeric string such as "5"
            // fails.
            if (!(raw is int) && !(raw is long) && !(raw is double) && !(raw is float) && !(raw is Fix64) && !(raw is Float)) return Fail(path + "." + key + " 必须是数值", out error);
            // NaN and infinities are rejected before the range test, and both bounds are
            // inclusive.
            double value = data.QueryDouble(key, 0); return !double.IsNaN(value) && !double.IsInfinity(value) && value >= min && value <= max || Fail(path + "." + key + " 超出范围 " + min + ".." + max, out error);
        }
        private static bool Overlap(int a, int b) { return a == 0 || b == 0 || a == b; }
        /// <summary>
        /// Always returns false, so it can end an || chain and still set the message.
        /// </summary>
        private static bool Fail(string text, out string error) { error = text; return false; }
        /// <summary>
        /// A null array and an empty array are treated as equal; otherwise the two arrays go to
        /// Same.
        /// </summary>
        public static bool SameRules(DData[] local, DData[] remote) { return (local == null || local.Length == 0) && (remote == null || remote.Length == 0) || Same(local, remote); }
        public static bool Same(object local, object remote)
        {
            // Two nulls are equal, and a single null is never equal to anything.
            if (local == null || remote == null) return local == remote;
            DData a = local as DData, b;
            // Objects must have the same key count, and each key must match recursively, so key
            // order does not matter.
            if (a != null) { b = remote as DData; if (b != null) { if (a.Count != b.Count) return false; foreach (string key in a.Keys) if (!b.ContainsKey(key) || !Same(a[key], b[key])) return false; return true; } }
            IList la = local as IList, lb;
            // Lists are compared element by element in order.
            if (la != null) { lb = remote as IList; if (lb != null) { if (la.Count != lb.Count) return false; for (int i = 0; i < la.Count; i++) if (!Same(la[i], lb[i])) return false; return true; } }
            // Leaves are compared by ToString, so an int 5 and a long 5 are equal, and so are 5
            // and the string "5".
            return local.ToString() == remote.ToString();
        }
    }
}
