/*
 * Defines a flat record for one battle analytics event and an accumulator that sums such records.
 * BattleAnalyticsTotals.Add skips any event that has an exclusion reason. For the rest it adds the
 * event's amounts and counts damage hits, heal hits and casts from the eventType string. Merge
 * folds one accumulator into another, and Ratio divides with a guard against a zero denominator.
 */
using System;

namespace ETHotfix
{
	public sealed class BattleAnalyticsEvent
	{
		/// <summary>
		/// Every new event starts with schema version 2 unless a caller overwrites it.
		/// </summary>
		public int schemaVersion = 2;
		public string runId;
		public long sequence;
		public int frame;
		public int wave;
		public string eventType;
		public string sourceUnitInstanceId;
		public string targetUnitInstanceId;
		public string ownerId;
		public string camp;
		public string targetCamp;
		public int skillId;
		public int rootSkillId;
		public int skillKind;
		public string castId;
		public string rootCastId;
		public int buffId;
		public string buffInstanceId;
		public string sourceCategory;
		public string attributionStatus;
		public string attributionRule;
		public string attributionOrigin;
		public long causedBySequence;
		public string excludedReason;
		public string cureType;
		public bool isCrit;
		public bool splitAvailable;
		public long damageReported;
		public long hpDamage;
		public long shieldDamage;
		public long overkill;
		public long effectiveHeal;
		public long overheal;
		public long unclassifiedDamageDelta;
		internal bool committed;
	}

	public sealed class BattleAnalyticsTotals
	{
		public long damageReported;
		public long hpDamage;
		public long shieldDamage;
		public long overkill;
		public long effectiveHeal;
		public long overheal;
		public long suffer;
		public long damageHits;
		public long healHits;
		public long casts;
		public long unknownSkillDamage;
		public long unknownSkillHeal;
		public long unsplitDamage;
		public long unclassifiedDamageDelta;

		public void Add(BattleAnalyticsEvent entry)
		{
			// An event with any non-empty excludedReason adds nothing at all, neither amounts nor
			// hit or cast counts.
			if (!String.IsNullOrEmpty(entry.excludedReason)) return;
			damageReported += entry.damageReported;
			hpDamage += entry.hpDamage;
			shieldDamage += entry.shieldDamage;
			overkill += entry.overkill;
			effectiveHeal += entry.effectiveHeal;
			overheal += entry.overheal;
			unclassifiedDamageDelta += entry.unclassifiedDamageDelta;
			// A damage event is counted as a hit only when damageReported is above zero, so
			// zero-damage damage events leave damageHits unchanged.
			if (entry.eventType == "damage" && entry.damageReported > 0) damageHits++;
			if (entry.eventType == "heal" && entry.effectiveHeal > 0) healHits++;
			if (entry.eventType == "cast") casts++;
			// This applies to events of every type: any event with splitAvailable false adds its
			// damageReported here.
			if (!entry.splitAvailable) unsplitDamage += entry.damageReported;
			if (entry.attributionStatus == "unknown")
			{
				unknownSkillDamage += entry.damageReported;
				unknownSkillHeal += entry.effectiveHeal;
			}
		}

		/// <summary>
		/// suffer is only ever summed here, because Add never writes it; it grows only through
		/// Merge or direct assignment.
		/// </summary>
		public void Merge(BattleAnalyticsTotals other)
		{
			damageReported += other.damageReported;
			hpDamage += other.hpDamage;
			shieldDamage += other.shieldDamage;
			overkill += other.overkill;
			effectiveHeal += other.effectiveHeal;
			overheal += other.overheal;
			suffer += other.suffer;
			damageHits += other.damageHits;
			healHits += other.healHits;
			casts += other.casts;
			unknownSkillDamage += other.unknownSkillDamage;
			unknownSkillHeal += other.unknownSkillHeal;
			unsplitDamage += other.unsplitDamage;
			unclassifiedDamageDelta += other.unclassifiedDamageDelta;
		}

		/// <summary>
		/// Returns a boxed double, or null when the denominator is zero or negative. For example,
		/// Ratio(30, 120) gives 0.25 and Ratio(30, 0) gives null.
		/// </summary>
		public static object Ratio(long value, double denominator)
		{
			return denominator > 0 ? value / denominator : null;
		}
	}
}
