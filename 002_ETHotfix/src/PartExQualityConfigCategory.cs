/*
 * Loads the refining quality table and enforces its shape: nine rows with Ids 1 to 9, each with
 * five refine-count weights. OnInitialized caches every row's weight sum, and Validate reads those
 * sums, so it relies on that step having run. The allowed refine-line range for each quality comes
 * from the fixed MinRefineCounts and MaxRefineCounts arrays in code, not from the table. The
 * static GetMinRefineCount and GetMaxRefineCount expose those ranges without needing a loaded
 * instance.
 */
using System;
using ETModel;

//------------------------------------------------------------------------------
// 此代码由工具生成。
// 不要在原文件手动修改（除了partial类），因为代码会被自动覆盖而丢失。
//------------------------------------------------------------------------------
namespace ETHotfix
{
	[Config(-1073741568)]

	public class PartExQualityConfigCategory:ACategory<PartExQualityConfig>
	{
		/// <summary>
		/// 品质从低到高配置的洗练条数权重数量。
		/// </summary>
		public const int RefineCountWeightCount = 5;

		public static PartExQualityConfigCategory Instance;

		/// <summary>
		/// Both arrays are indexed by quality Id, and slot 0 is padding so that quality 1 reads
		/// index 1. Paired with MaxRefineCounts: quality 5 allows 1 to 2 lines, quality 9 allows 3
		/// to 4.
		/// </summary>
		private static readonly int[] MinRefineCounts = { 0, 0, 0, 0, 1, 1, 2, 2, 2, 3 };

		private static readonly int[] MaxRefineCounts = { 0, 0, 1, 2, 2, 2, 3, 3, 4, 4 };

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// Every row gets its total here, including rows that Validate later rejects.
			foreach (PartExQualityConfig config in dict.Values)
			{
				config.InitializeRefineCountWeights();
			}
		}

		public override void Validate()
		{
			base.Validate();

			const int qualityCount = 9;
			if (Count != qualityCount)
			{
				Log.Error($"{nameof(PartExQualityConfig)}必须配置{qualityCount}档品质，当前为{Count}档");
			}

			for (int quality = 1; quality <= qualityCount; quality++)
			{
				if (!Contains(quality))
				{
					Log.Error($"{nameof(PartExQualityConfig)}缺少品质配置：{quality}/{(PartExQuality)quality}");
				}
			}

			foreach (PartExQualityConfig config in dict.Values)
			{
				if (config.Id < 1 || config.Id > qualityCount)
				{
					Log.Error($"{nameof(PartExQualityConfig)}配置了非法品质ID：{config.Id}");
					// An Id outside 1..9 would index past the Min/Max arrays, so the row's other
					// checks are skipped.
					continue;
				}

				if (config.DismantleEssence <= 0)
				{
					Log.Error($"{nameof(PartExQualityConfig)}({config.Id})分解能量精华必须大于0：{config.DismantleEssence}");
				}

				if (config.RefineCountWeights == null || config.RefineCountWeights.Length != RefineCountWeightCount)
				{
					int actualCount = config.RefineCountWeights == null ? 0 : config.RefineCountWeights.Length;
					Log.Error(
						$"{nameof(PartExQualityConfig)}({config.Id})洗练条数权重数量错误：需要{RefineCountWeightCount}个，实际{actualCount}个");
				}
				else
				{
					// Id is known to be within 1..9 here, so both lookups stay in bounds.
					int minCount = MinRefineCounts[config.Id];
					int maxCount = MaxRefineCounts[config.Id];
					for (int refineCount = 0; refineCount < config.RefineCountWeights.Length; refineCount++)
					{
						int weight = config.RefineCountWeights[refineCount];
						if (weight < 0)
						{
							Log.Error($"{nameof(PartExQualityConfig)}({config.Id})存在负数洗练条数权重：{refineCount}={weight}");
							continue;
						}

						// A zero weight is allowed at any index. A positive weight outside the
						// range is an error, e.g. quality 1 (range 0..0) with a positive weight at
						// index 1.
						if (weight > 0 && (refineCount < minCount || refineCount > maxCount))
						{
							Log.Error(
								$"{nameof(PartExQualityConfig)}({config.Id})品质只允许{minCount}至{maxCount}条洗练属性，但{refineCount}条的权重为{weight}");
						}
					}
				}

				// Catches rows whose weights are all zero and rows whose only nonzero weights are
				// negative, since negatives are left out of the total.
				if (config.TotalRefineCountWeight <= 0)
				{
					Log.Error($"{nameof(PartExQualityConfig)}({config.Id})洗练条数权重总和必须大于0");
				}
			}
		}

		public PartExQualityConfig GetQualityConfig(PartExQuality quality)
		{
			return Get((int)quality);
		}

		/// <summary>
		/// 按快照固化的规则获取品质最少洗练条数。
		/// </summary>
		public static int GetMinRefineCount(PartExQuality quality)
		{
			int qualityId = (int)quality;
			// Ids outside 1..9 yield 0 instead of indexing the array.
			return qualityId < 1 || qualityId > 9
				? 0
				: MinRefineCounts[qualityId];
		}

		/// <summary>
		/// 按快照固化的规则获取品质最多洗练条数。
		/// </summary>
		public static int GetMaxRefineCount(PartExQuality quality)
		{
			int qualityId = (int)quality;
			return qualityId < 1 || qualityId > 9
				? 0
				: MaxRefineCounts[qualityId];
		}

		public override Type ConfigType
		{
			get
			{
				return typeof(PartExQualityConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Unit/PartExQualityConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
