/*
 * Loads the refining attribute pool and draws attributes from it. OnInitialized rebuilds
 * m_EnabledConfigs, the non-disabled rows sorted by Id. Select passes that list to RandomX.I with
 * each row's quality weight, set to zero for rows that fail CanSelect or HasForgeCapacity.
 * Validate checks every row, disabled ones included: slot type, attribute key, the nine-entry
 * quality arrays, and a non-negative group and cap. The step-range check it calls reads
 * AttrConfigCategory.Instance, so that table must be loaded first.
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
	[Config(-1073741568)]

	public class PartExRefineAttrConfigCategory:ACategory<PartExRefineAttrConfig>
	{
		public static PartExRefineAttrConfigCategory Instance;

		/// <summary>
		/// Holds only rows that were enabled at load time; Select draws from this list, not from
		/// dict.
		/// </summary>
		private readonly List<PartExRefineAttrConfig> m_EnabledConfigs = new List<PartExRefineAttrConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// Clearing first keeps a repeated initialization from adding rows twice.
			m_EnabledConfigs.Clear();
			foreach (PartExRefineAttrConfig config in dict.Values)
			{
				if (!config.Disable)
				{
					m_EnabledConfigs.Add(config);
				}
			}

			// Sorting by Id gives the draw a fixed order that does not depend on dictionary
			// enumeration.
			m_EnabledConfigs.Sort((left, right) => left.Id.CompareTo(right.Id));
		}

		public override void Validate()
		{
			base.Validate();

			foreach (PartExRefineAttrConfig config in dict.Values)
			{
				if (config.ConfigType < 1 || config.ConfigType > 4)
				{
					Log.Error($"{nameof(PartExRefineAttrConfig)}({config.Id})配置了非法ConfigType：{config.ConfigType}");
				}

				// && binds tighter than ||, so the key fails if it is empty, or if neither the
				// attribute table nor the extended table knows it.
				if (string.IsNullOrEmpty(config.Attr)
				    || AttrConfigCategory.Instance.GetConfig(config.Attr) == null
				    && !ExtAttrConfigCategory.Instance.HasConfig(config.Attr))
				{
					Log.Error($"{nameof(PartExRefineAttrConfig)}({config.Id})配置了不存在的属性键：{config.Attr}");
				}

				ValidateQualityArrays(config);

				if (config.ExclusionGroup < 0)
				{
					Log.Error($"{nameof(PartExRefineAttrConfig)}({config.Id})互斥组不能小于0：{config.ExclusionGroup}");
				}

				if (config.MaxHaveNum < 0)
				{
					Log.Error($"{nameof(PartExRefineAttrConfig)}({config.Id})MaxHaveNum不能小于0：{config.MaxHaveNum}");
				}
			}
		}

		/// <summary>
		/// 按品质权重从已启用的属性中抽取一条可用属性。
		/// </summary>
		public PartExRefineAttrConfig Select(PartExQuality quality, List<PartExRefineAttrConfig> selectedConfigs,
			Dictionary<string, int> installedAttrCounts = null)
		{
			// installedAttrCounts defaults to null, which turns off the per-part cap.
			// selectedConfigs feeds both the exclusion check and the cap check.
			return RandomX.I.Select<PartExRefineAttrConfig>(m_EnabledConfigs,
				config => config.CanSelect(quality, selectedConfigs) && config.HasForgeCapacity(installedAttrCounts, selectedConfigs)
					? config.GetQualityWeight(quality)
					: 0);
		}

		private void ValidateQualityArrays(PartExRefineAttrConfig config)
		{
			const int qualityCount = 9;
			int weightCount = config.QualityWeights == null ? 0 : config.QualityWeights.Length;
			int minCount = config.ValueMin == null ? 0 : config.ValueMin.Length;
			int maxCount = config.ValueMax == null ? 0 : config.ValueMax.Length;
			// Mismatched lengths are reported once and the per-quality loop is skipped, because
			// that loop indexes all three arrays up to index 8.
			if (weightCount != qualityCount || minCount != qualityCount || maxCount != qualityCount)
			{
				Log.Error(
					$"{nameof(PartExRefineAttrConfig)}({config.Id})品质数组必须各配置{qualityCount}项，当前权重/下限/上限为{weightCount}/{minCount}/{maxCount}");
				return;
			}

			bool hasWeight = false;
			for (int index = 0; index < qualityCount; index++)
			{
				if (config.QualityWeights[index] < 0)
				{
					Log.Error($"{nameof(PartExRefineAttrConfig)}({config.Id})品质{index + 1}配置了负数权重：{config.QualityWeights[index]}");
				}
				else if (config.QualityWeights[index] > 0)
				{
					hasWeight = true;
				}

				// The step-range check runs only when the range itself is valid, so a row logs at
				// most one range error per quality.
				if (config.ValueMin[index] < Fix64.zero || config.ValueMax[index] < config.ValueMin[index])
				{
					Log.Error(
						$"{nameof(PartExRefineAttrConfig)}({config.Id})品质{index + 1}数值区间非法：{config.ValueMin[index]}-{config.ValueMax[index]}");
				}
				else if (!config.TryGetValueStepRange((PartExQuality)(index + 1), out _, out _, out _))
				{
					Log.Error(
						$"{nameof(PartExRefineAttrConfig)}({config.Id})品质{index + 1}没有有效随机刻度：值类型需包含整数，百分比需包含0.01%刻度，且区间不能超出整数随机范围");
				}
			}

			// Disabled rows may have all-zero weights; enabled rows need at least one positive
			// weight.
			if (!config.Disable && !hasWeight)
			{
				Log.Error($"{nameof(PartExRefineAttrConfig)}({config.Id})已启用，但9档品质的抽取权重全部为0");
			}
		}

		public override Type ConfigType
		{
			get
			{
				return typeof(PartExRefineAttrConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Unit/PartExRefineAttrConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
