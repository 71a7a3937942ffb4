/*
 * Describes one attribute that refining can roll onto a part, with a weight and a value range for
 * each quality. Each property getter lazily runs Initialize to read the row. During a roll, the
 * category's Select weighs each enabled row by GetQualityWeight after filtering it with CanSelect
 * and HasForgeCapacity. CanSelect applies the repeat and exclusion-group rules against attributes
 * already picked. HasForgeCapacity caps how many lines on one part share the same attribute key.
 * SelectValue then draws a value on a grid of whole steps that TryGetValueStepRange derives from
 * the quality's range and the attribute's type.
 */
using System;
using System.Collections.Generic;
using ETModel;

//------------------------------------------------------------------------------
// 此代码由工具生成。
// 不要在原文件手动修改（除了partial类），因为代码会被自动覆盖而丢失。
//------------------------------------------------------------------------------
namespace ETHotfix
{
	/// <summary>
	/// 零件洗练属性池配置。
	/// </summary>
	public class PartExRefineAttrConfig: IConfig
	{
		/// <summary>
		/// 属性槽位：横梁、主机、车轮、车身。
		/// </summary>
		protected int m_ConfigType;

		/// <summary>
		/// 属性ID，对应属性配置表或扩展属性配置表。
		/// </summary>
		protected string m_Attr;

		/// <summary>
		/// 品质从低到高的抽取权重，共9档。
		/// </summary>
		protected int[] m_QualityWeights;

		/// <summary>
		/// 品质从低到高的属性下限，共9档。
		/// </summary>
		protected Fix64[] m_ValueMin;

		/// <summary>
		/// 品质从低到高的属性上限，共9档。
		/// </summary>
		protected Fix64[] m_ValueMax;

		/// <summary>
		/// 单件零件内的互斥组，0代表不与任何属性互斥。
		/// </summary>
		protected int m_ExclusionGroup;

		/// <summary>
		/// 是否允许零件重复出现同一属性。
		/// </summary>
		protected bool m_CanRepeat;

		/// <summary>
		/// 单件零件内允许具有该属性的最大条数，0表示该属性当前不可洗练。
		/// </summary>
		protected int m_MaxHaveNum;

		/// <summary>
		/// 是否禁用该属性。
		/// </summary>
		protected bool m_Disable;

		/// <summary>
		/// Casts the raw slot number; the category's Validate checks that it lies in 1..4.
		/// </summary>
		public PartExRefineConfigType RefineType => (PartExRefineConfigType)ConfigType;

		public int ConfigType
		{
			get
			{
				Initialize();
				return m_ConfigType;
			}
			protected set
			{
				m_ConfigType = value;
			}
		}

		public string Attr
		{
			get
			{
				Initialize();
				return m_Attr;
			}
			protected set
			{
				m_Attr = value;
			}
		}

		public int[] QualityWeights
		{
			get
			{
				Initialize();
				return m_QualityWeights;
			}
			protected set
			{
				m_QualityWeights = value;
			}
		}

		public Fix64[] ValueMin
		{
			get
			{
				Initialize();
				return m_ValueMin;
			}
			protected set
			{
				m_ValueMin = value;
			}
		}

		public Fix64[] ValueMax
		{
			get
			{
				Initialize();
				return m_ValueMax;
			}
			protected set
			{
				m_ValueMax = value;
			}
		}

		public int ExclusionGroup
		{
			get
			{
				Initialize();
				return m_ExclusionGroup;
			}
			protected set
			{
				m_ExclusionGroup = value;
			}
		}

		public bool CanRepeat
		{
			get
			{
				Initialize();
				return m_CanRepeat;
			}
			protected set
			{
				m_CanRepeat = value;
			}
		}

		public int MaxHaveNum
		{
			get
			{
				Initialize();
				return m_MaxHaveNum;
			}
			protected set
			{
				m_MaxHaveNum = value;
			}
		}

		public bool Disable
		{
			get
			{
				Initialize();
				return m_Disable;
			}
			protected set
			{
				m_Disable = value;
			}
		}

		public PartExRefineAttrConfig()
		{
			m_HasBonus = false;
		}

		public override bool Initialize()
		{
			// Returns false without reading the row again when already initialized.
			if (m_Initialized)
			{
				return false;
			}

			ConfigType = QueryInt("ConfigType");
			Attr = QueryString("Attr");
			QualityWeights = QueryIntArrayS("QualityWeights");
			ValueMin = QueryFix64ArrayS("ValueMin");
			ValueMax = QueryFix64ArrayS("ValueMax");
			ExclusionGroup = QueryInt("ExclusionGroup");
			CanRepeat = QueryBoolean("CanRepeat");
			MaxHaveNum = QueryInt("MaxHaveNum");
			Disable = QueryBoolean("Disable");
			return base.Initialize();
		}

		/// <summary>
		/// 读取指定品质的抽取权重。
		/// </summary>
		public int GetQualityWeight(PartExQuality quality)
		{
			// Quality is 1-based and the array is 0-based, so quality 1 reads index 0. An
			// out-of-range quality or a missing array gives weight 0, which CanSelect treats as
			// not selectable.
			int qualityIndex = (int)quality - 1;
			if (qualityIndex < 0 || QualityWeights == null || qualityIndex >= QualityWeights.Length)
			{
				return 0;
			}

			return QualityWeights[qualityIndex];
		}

		/// <summary>
		/// 判断属性是否可在当前已选集合中出现。
		/// </summary>
		public bool CanSelect(PartExQuality quality, List<PartExRefineAttrConfig> selectedConfigs)
		{
			if (Disable || GetQualityWeight(quality) <= 0)
			{
				return false;
			}

			// A null list means nothing has been picked yet, so only the row's own enabled state
			// and weight matter.
			if (selectedConfigs == null)
			{
				return true;
			}

			foreach (PartExRefineAttrConfig selectedConfig in selectedConfigs)
			{
				if (selectedConfig == null)
				{
					continue;
				}

				// The same row picked again is allowed only with CanRepeat, and a repeat is not
				// tested against its own exclusion group.
				if (selectedConfig.Id == Id)
				{
					if (!CanRepeat)
					{
						return false;
					}

					continue;
				}

				// Group 0 excludes nothing; a positive group blocks a second row from that group,
				// e.g. two different rows that are both in group 3.
				if (ExclusionGroup > 0 && selectedConfig.ExclusionGroup == ExclusionGroup)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 判断单件零件是否还能安装此属性。
		/// </summary>
		public bool HasForgeCapacity(Dictionary<string, int> installedAttrCounts, List<PartExRefineAttrConfig> selectedConfigs)
		{
			// With no installed counts the cap is not applied at all, even to rows with MaxHaveNum
			// 0.
			if (installedAttrCounts == null)
			{
				return true;
			}

			// Once counts are supplied, MaxHaveNum 0 makes the attribute unavailable.
			if (MaxHaveNum <= 0 || string.IsNullOrEmpty(Attr))
			{
				return false;
			}

			// A key that is not present leaves selectedCount at 0.
			installedAttrCounts.TryGetValue(Attr, out int selectedCount);
			if (selectedCount >= MaxHaveNum)
			{
				return false;
			}

			if (selectedConfigs == null)
			{
				return true;
			}

			// Counts by Attr instead of row Id, so different rows with the same key share one cap.
			// With MaxHaveNum 2, one installed and one already selected, the count reaches 2 and
			// the row is refused.
			foreach (PartExRefineAttrConfig selectedConfig in selectedConfigs)
			{
				if (selectedConfig == null || selectedConfig.Attr != Attr)
				{
					continue;
				}

				selectedCount++;
				if (selectedCount >= MaxHaveNum)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 按品质在配置范围内抽取属性数值。
		/// </summary>
		public bool SelectValue(PartExQuality quality, out Fix64 value)
		{
			// value stays zero whenever false is returned.
			value = Fix64.zero;
			if (!TryGetValueStepRange(quality, out int minStep, out int maxStep, out int scale))
			{
				return false;
			}

			// Dividing the step by scale restores the real value: a percentage step of 150 with
			// scale 100 gives 1.50.
			value = Fix64.New(RandomX.I.Select(minStep, maxStep)) / scale;
			return true;
		}

		internal bool TryGetValueStepRange(PartExQuality quality, out int minStep, out int maxStep, out int scale)
		{
			minStep = maxStep = 0;
			scale = 1;

			int qualityIndex = (int)quality - 1;
			// Qualities above 9 are rejected even if the arrays are longer.
			if (qualityIndex < 0
			    || qualityIndex >= 9
			    || ValueMin == null
			    || ValueMax == null
			    || qualityIndex >= ValueMin.Length
			    || qualityIndex >= ValueMax.Length
			    || ValueMin[qualityIndex] < Fix64.zero
			    || ValueMax[qualityIndex] < ValueMin[qualityIndex]
			    || string.IsNullOrEmpty(Attr))
			{
				return false;
			}

			// Looks the key up in the attribute table first, then through the extended table's
			// KeyStr. The resolved row decides whether stepping is integer or percentage.
			AttrConfig attrConfig = AttrConfigCategory.Instance.GetConfig(Attr);
			if (attrConfig == null)
			{
				ExtAttrConfig extAttrConfig = ExtAttrConfigCategory.Instance.GetConfig(Attr);
				if (extAttrConfig != null)
				{
					attrConfig = AttrConfigCategory.Instance.Get(extAttrConfig.KeyStr);
				}
			}

			if (attrConfig == null)
			{
				return false;
			}

			// 整数类属性按整数随机；百分比属性按两位小数对应的整数随机。
			scale = attrConfig.IsValue ? 1 : 100;
			// Works on raw fixed-point units, and dividing by the raw value of one converts back
			// to real numbers, so the rounding below operates on exact decimals.
			decimal fixedScale = Fix64.one.internal_value;
			decimal minimum = ValueMin[qualityIndex].internal_value;
			decimal maximum = ValueMax[qualityIndex].internal_value;
			// One raw unit of slack for percentages lets a bound whose fixed-point form lies a
			// hair beside a 0.01 step still include that step.
			decimal percentageToleranceRaw = attrConfig.IsValue ? 0m : 1m;
			// Taking the ceiling of the lower bound and the floor of the upper bound keeps only
			// steps inside the range. A value attribute with 1.5–3.2 gives steps 2..3; a
			// percentage with 0.5–1.25 gives 50..125.
			decimal minimumScaled = Math.Ceiling((minimum - percentageToleranceRaw) * scale / fixedScale);
			decimal maximumScaled = Math.Floor((maximum + percentageToleranceRaw) * scale / fixedScale);
			// Fails when no whole step fits (a value range of 1.2–1.8 gives 2 > 1) or when the
			// steps would not fit an int, including a span of int.MaxValue or more.
			if (minimumScaled < 0m || maximumScaled < minimumScaled || maximumScaled > int.MaxValue
			    || maximumScaled - minimumScaled >= int.MaxValue)
			{
				return false;
			}

			minStep = (int)minimumScaled;
			maxStep = (int)maximumScaled;
			return true;
		}
	}
}
