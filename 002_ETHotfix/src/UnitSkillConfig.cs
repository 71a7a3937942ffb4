/*
 * Wraps one skill row and exposes each column as a typed property. Every property queries the row
 * data on each read; nothing is cached in fields through Initialize, unlike the other configs. The
 * class can also merge its row into another DData in two ways. CopyDB overwrites the values. AddDB
 * adds numeric values and overwrites the rest, so a base skill's data can be stacked with changes
 * from passive skills.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One unit skill row. Each value is read from the row under its own name. A config derived
	/// from another (changed by passive skills) keeps the main id of the skill it came from
	/// (SetExtra); otherwise the main id is the row's own.
	/// </summary>
	public class UnitSkillConfig : IConfig
	{
		/// <summary>
		/// Stays 0 until SetExtra is called; MainID uses the row's own Id while this is 0 or below.
		/// </summary>
		private int m_MainID;

		/// <summary>
		/// Each property below runs its query on every access, so code that reads a value in a loop
		/// pays that cost each time.
		/// </summary>
		public Fix64 AMoveSpeed => QueryFix64("AMoveSpeed");
		public string AdvanceTip => QueryString("AdvanceTip");
		public Fix64 AirDamagePercent => QueryFix64("AirDamagePercent");
		public int AnalyticsMainId => QueryInt("AnalyticsMainId");
		public string AnalyticsNameKey => QueryString("AnalyticsNameKey");
		public Fix64 Area => QueryFix64("Area");
		public int AreaAttr => QueryInt("AreaAttr");
		public bool AreaBuff => QueryBoolean("AreaBuff");
		public Fix64 AroundDamage => QueryFix64("AroundDamage");
		public Fix64 AtkAnimTime => QueryFix64("AtkAnimTime");
		public int AttackAnim => QueryInt("AttackAnim");
		public UnitAttr Attr => QueryEnum<UnitAttr>("Attr");
		public Fix64 BackDamage => QueryFix64("BackDamage");
		public string BehaviorId => QueryString("BehaviorId");
		public DData BuffOther => QueryDataS("BuffOther");
		public int Buffs => QueryInt("Buffs");
		public Fix64 CastleDamagePercent => QueryFix64("CastleDamagePercent");
		/// <summary>
		/// The key string must match the row's column exactly, spelling included; correcting it
		/// here alone would make the lookup miss.
		/// </summary>
		public Fix64 CheckDamge => QueryFix64("CheckDamge");
		public Fix64 CheckTime => QueryFix64("CheckTime");
		public Fix64 ComboDamage => QueryFix64("ComboDamage");
		public int ComboMax => QueryInt("ComboMax");
		public Fix64 ComboProb => QueryFix64("ComboProb");
		public Fix64 CoolTime => QueryFix64("CoolTime");
		public Fix64 DamagePercent => QueryFix64("DamagePercent");
		public int DamagePercentAttr => QueryInt("DamagePercentAttr");
		public Fix64 DeepToLowHp => QueryFix64("DeepToLowHp");
		public Fix64 DeepToLowHpValue => QueryFix64("DeepToLowHpValue");
		public Fix64 DelayTime => QueryFix64("DelayTime");
		public int EndBuff => QueryInt("EndBuff");
		public Fix64 GrowCoolTime => QueryFix64("GrowCoolTime");
		/// <summary>
		/// Same as above: the key string keeps its spelling so it matches the column it reads.
		/// </summary>
		public Fix64 GrowDamamgePercent => QueryFix64("GrowDamamgePercent");
		public Fix64 GrowLastTime => QueryFix64("GrowLastTime");
		public Fix64 GrowOtherValue => QueryFix64("GrowOtherValue");
		public Fix64 HitBackDist => QueryFix64("HitBackDist");
		public string HitMagic => QueryString("HitMagic");
		public int Icon => QueryInt("Icon");
		public string[] ImpactEffects => QueryStringArrayS("ImpactEffects");
		public bool IsCureSkill => QueryBoolean("IsCureSkill");
		public bool IsDamageSkill => QueryBoolean("IsDamageSkill");
		public bool IsEnemy => QueryBoolean("IsEnemy");
		public bool IsHandle => QueryBoolean("IsHandle");
		public bool IsProxy => QueryBoolean("IsProxy");
		public bool IsRandom => QueryBoolean("IsRandom");
		public Fix64 LadderDamage => QueryFix64("LadderDamage");
		public Fix64 LastTime => QueryFix64("LastTime");
		public int LastTimeAttr => QueryInt("LastTimeAttr");
		public Fix64 LimitCoolTime => QueryFix64("LimitCoolTime");
		public Fix64 LimitDamagePercent => QueryFix64("LimitDamagePercent");
		public Fix64 LimitLastTime => QueryFix64("LimitLastTime");
		public Fix64 LimitOtherValue => QueryFix64("LimitOtherValue");
		public Fix64[] MagicOffset => QueryFix64ArrayS("MagicOffset");
		public string MagicPrefab => QueryString("MagicPrefab");
		public string[] MagicPrefabs => QueryStringArrayS("MagicPrefabs");
		public Fix64 MagicScale => QueryFix64("MagicScale");
		public Fix64 MagicTime => QueryFix64("MagicTime");
		public int MaxCountAttr => QueryInt("MaxCountAttr");
		public Fix64 MoveSpeed => QueryFix64("MoveSpeed");
		public DData Other => QueryDataS("Other");
		public Fix64 OtherValue => QueryFix64("OtherValue");
		public int PropAttr => QueryInt("PropAttr");
		public Fix64 RangeHitBack => QueryFix64("RangeHitBack");
		public int RefSkill => QueryInt("RefSkill");
		public RefTriggerType RefTriggerType => QueryEnum<RefTriggerType>("RefTriggerType");
		public int RelativeSkill => QueryInt("RelativeSkill");
		public int RelativeSkill2 => QueryInt("RelativeSkill2");
		public string SelectorType => QueryString("SelectorType");
		public int ShootCount => QueryInt("ShootCount");
		public Fix64 ShootInterval => QueryFix64("ShootInterval");
		public Fix64 ShootSpeed => QueryFix64("ShootSpeed");
		public int ShootType => QueryInt("ShootType");
		public int SkillCount => QueryInt("SkillCount");
		public int SkillCrit => QueryInt("SkillCrit");
		public string SkillDeployerType => QueryString("SkillDeployerType");
		public SkillReleasePos SkillReleasePos => QueryEnum<SkillReleasePos>("SkillReleasePos");
		public SkillReleaseType SkillReleaseType => QueryEnum<SkillReleaseType>("SkillReleaseType");
		public SkillRequire SkillRequire => QueryEnum<SkillRequire>("SkillRequire");
		public SkillScope SkillScope => QueryEnum<SkillScope>("SkillScope");
		public SkillSite SkillSite => QueryEnum<SkillSite>("SkillSite");
		public SkillSubType SkillSubType => QueryEnum<SkillSubType>("SkillSubType");
		public string SkillTriggerType => QueryString("SkillTriggerType");
		public SkillType SkillType => QueryEnum<SkillType>("SkillType");
		public int SkillWave => QueryInt("SkillWave");
		public Fix64[] SkillWaveOffset => QueryFix64ArrayS("SkillWaveOffset");
		public Fix64 SkillWaveTime => QueryFix64("SkillWaveTime");
		public Fix64 StartTime => QueryFix64("StartTime");
		public string SummonAnim => QueryString("SummonAnim");
		public Fix64 SummonGrowNum => QueryFix64("SummonGrowNum");
		public Fix64 SummonGrowTime => QueryFix64("SummonGrowTime");
		public Fix64 SummonHpPercent => QueryFix64("SummonHpPercent");
		public int SummonId => QueryInt("SummonId");
		public int[] SummonIds => QueryIntArrayS("SummonIds");
		public Fix64 SummonLimitNum => QueryFix64("SummonLimitNum");
		public Fix64 SummonLimitTime => QueryFix64("SummonLimitTime");
		public int SummonNum => QueryInt("SummonNum");
		public int[] SummonRows => QueryIntArrayS("SummonRows");
		public Fix64 SummonTime => QueryFix64("SummonTime");
		public int SummonUpper => QueryInt("SummonUpper");
		public Fix64 TimeDamage => QueryFix64("TimeDamage");
		public Fix64 TriggerArea => QueryFix64("TriggerArea");
		public Fix64 TriggerValue => QueryFix64("TriggerValue");
		public UnitAI UnitAI => QueryEnum<UnitAI>("UnitAI");
		public int Value => QueryInt("Value");
		public int ValueAttr => QueryInt("ValueAttr");
		/// <summary>
		/// Returns the raw stored object, or null when the row has no such key; callers must cast
		/// it themselves.
		/// </summary>
		public object AdvanceArgs => m_Data.TryGetValue("AdvanceArgs", out object value) ? value : null;
		public object AttrType => m_Data.TryGetValue("AttrType", out object value) ? value : null;

		/// <summary>
		/// Example: on row 2005 after SetExtra(1001), MainID is 1001. Without SetExtra, or after
		/// SetExtra(0), it is 2005.
		/// </summary>
		public int MainID => m_MainID > 0 ? m_MainID : Id;

		public void SetExtra(int mainId)
		{
			// No check is made: a later call replaces the earlier id, and a value of 0 or below
			// brings back the row's own Id.
			m_MainID = mainId;
		}

		/// <summary>
		/// Writes this row's values into data, over what it holds.
		/// </summary>
		public void CopyDB(DData data)
		{
			// Every key in this row is set in data. Keys that exist only in data are left as they
			// are.
			foreach (KeyValuePair<string, object> pair in m_Data)
			{
				data.Set(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Adds this row's numbers to data's (only the keys named, or all when keys is null); a
		/// value that is not a number, or that data lacks, is written over.
		/// </summary>
		public void AddDB(DData data, ICollection<string> keys)
		{
			foreach (KeyValuePair<string, object> pair in m_Data)
			{
				// A null keys means every key is used. A non-null but empty collection skips all
				// keys, so nothing changes.
				if (keys != null && !keys.Contains(pair.Key))
				{
					continue;
				}
				// Adds only when data already holds the key and both the old and the new value are
				// numbers. Example: data has CoolTime 3 and this row has 2, so data ends with 5.
				if (data.TryGetValue(pair.Key, out object old) && IsNumber(old) && IsNumber(pair.Value))
				{
					// Both sides are read as Fix64 and the sum is stored as Fix64, so an int 3
					// plus an int 2 becomes a Fix64 5, whatever type data held before.
					data.SetFix64(pair.Key, data.QueryFix64(pair.Key) + m_Data.QueryFix64(pair.Key));
				}
				else
				{
					// Runs when the key is missing from data or either value is not a number (a
					// string, an array, a DData); the row's value then replaces data's.
					data.Set(pair.Key, pair.Value);
				}
			}
		}

		private static bool IsNumber(object value)
		{
			// Only these five types count as numbers. A short, byte or decimal value falls through
			// to the overwrite branch.
			return value is int || value is long || value is float || value is double || value is Fix64;
		}
	}
}
