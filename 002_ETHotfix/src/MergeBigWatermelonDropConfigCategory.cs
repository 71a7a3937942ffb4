/*
 * Loads drop weights for the watermelon merge mode, groups them by Level, and picks the tier that
 * drops next by a weighted choice. The choice is deterministic. PickDropTier takes its roll from a
 * hash of the seed, level, highest merged tier and drop index, so the same four inputs always give
 * the same tier.
 */
using System;
using System.Collections.Generic;
namespace ETHotfix
{
	[ETModel.Config(-1073741568)]
	public class MergeBigWatermelonDropConfigCategory : ETModel.ACategory<MergeBigWatermelonDropConfig>
	{
                Dictionary<int, List<MergeBigWatermelonDropConfig>> m_LevelConfigs;
        public static MergeBigWatermelonDropConfigCategory Instance;

        #region after
        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_LevelConfigs = new Dictionary<int, List<MergeBigWatermelonDropConfig>>();
            dict.Foreach((key, value) =>
            {
                if (!m_LevelConfigs.ContainsKey(value.Level))
                {
                    m_LevelConfigs.Add(value.Level, new List<MergeBigWatermelonDropConfig>());
                }

                m_LevelConfigs[value.Level].Add(value);
            });

            foreach (var group in m_LevelConfigs.Values)
            {
                // Sorting by Id fixes the order of the weight walk in PickDropTier, whatever order
                // dict yields rows in.
                group.Sort((a, b) => a.Id.CompareTo(b.Id));
            }
        }

        public List<MergeBigWatermelonDropConfig> GetConfigs(int level)
        {
            return m_LevelConfigs.ContainsKey(level) ? m_LevelConfigs[level] : null;
        }

        /// <summary>
        /// Returns 0 for an unknown level or when no row applies. A row applies when its Weight is
        /// positive and maxMergedTier lies within MinMergedTier..MaxMergedTier inclusive. Take
        /// applicable weights 3 and 5 and a hash of 11: the roll is 11 % 8 + 1 = 4. The walk gives
        /// 4 - 3 = 1, then 1 - 5 = -4, so the second row's DropTier is returned.
        /// </summary>
        public int PickDropTier(int level, int maxMergedTier, long seed, int dropIndex)
        {
            var configs = GetConfigs(level);
            if (configs == null)
            {
                return 0;
            }

            var totalWeight = 0;
            for (var i = 0; i < configs.Count; i++)
            {
                var config = configs[i];
                if (config.Weight <= 0 || maxMergedTier < config.MinMergedTier || maxMergedTier > config.MaxMergedTier)
                {
                    continue;
                }

                totalWeight += config.Weight;
            }

            if (totalWeight <= 0)
            {
                return 0;
            }

            // The +1 moves the range from 0..total-1 to 1..total, so the first row takes rolls up
            // to its own weight.
            var roll = (int)(NextDropRoll(seed, level, maxMergedTier, dropIndex) % (uint)totalWeight) + 1;
            for (var i = 0; i < configs.Count; i++)
            {
                var config = configs[i];
                if (config.Weight <= 0 || maxMergedTier < config.MinMergedTier || maxMergedTier > config.MaxMergedTier)
                {
                    continue;
                }

                roll -= config.Weight;
                if (roll <= 0)
                {
                    return config.DropTier;
                }
            }

            return 0;
        }

        /// <summary>
        /// Mixes the four inputs with xor, multiply and shift steps in wrapping 64-bit arithmetic,
        /// then folds the high half into the low half before truncating to 32 bits.
        /// </summary>
        private static uint NextDropRoll(long seed, int level, int maxMergedTier, int dropIndex)
        {
            var value = unchecked((ulong)seed);
            value ^= unchecked(((uint)level + 0x9E3779B97F4A7C15UL) * 0xBF58476D1CE4E5B9UL);
            value ^= unchecked(((uint)maxMergedTier + 0x94D049BB133111EBUL) * 0x9E3779B97F4A7C15UL);
            value ^= unchecked(((uint)(dropIndex + 1) + 0xBF58476D1CE4E5B9UL) * 0x94D049BB133111EBUL);
            value = unchecked(value ^ (value >> 30));
            value = unchecked(value * 0xBF58476D1CE4E5B9UL);
            value = unchecked(value ^ (value >> 27));
            value = unchecked(value * 0x94D049BB133111EBUL);
            value = unchecked(value ^ (value >> 31));
            return (uint)(value ^ (value >> 32));
        }
		#endregion
        
		public override Type ConfigType
        {
			get
			{
				return typeof(MergeBigWatermelonDropConfig);
			}
		}

		public override string ConfigFile
        {
			get
			{
				return "Theme/MergeBigWatermelonDropConfig";
			}
		}

		public override void EndInit()
        {
			base.EndInit();
			Instance = this;
		}
	}
}
