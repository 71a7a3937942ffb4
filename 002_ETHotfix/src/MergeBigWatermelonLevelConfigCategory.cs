/*
 * Loads the merge mode level table and groups its rows by Group. Each group is sorted by ascending
 * Score, with Id breaking ties. GetConfigs takes a Group value and returns null for an unknown
 * one. Otherwise it hands back the cached sorted list itself, so callers share it. Instance is
 * published in EndInit.
 */
using System;
using System.Collections.Generic;
namespace ETHotfix
{
	/// <summary>
	/// 主题表
	/// </summary>
	[ETModel.Config(-1073741568)]
	public class MergeBigWatermelonLevelConfigCategory : ETModel.ACategory<MergeBigWatermelonLevelConfig>
	{
                Dictionary<int, List<MergeBigWatermelonLevelConfig>> m_Dictionary;
        public static MergeBigWatermelonLevelConfigCategory Instance;

        #region after
        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Dictionary = new Dictionary<int, List<MergeBigWatermelonLevelConfig>>();
            dict.Foreach((key, value) =>
            {
                if (!m_Dictionary.ContainsKey(value.Group))
                {
                    m_Dictionary.Add(value.Group, new List<MergeBigWatermelonLevelConfig>());
                }

                m_Dictionary[value.Group].Add(value);
            });

            foreach (var group in m_Dictionary.Values)
            {
                // With equal scores the order falls back to Id, so the result stays fixed even if
                // dict yields rows in a different order.
                group.Sort((a, b) =>
                {
                    var result = a.Score.CompareTo(b.Score);
                    if (result == 0)
                    {
                        return a.Id.CompareTo(b.Id);
                    }
                    return result;
                });
            }
        }

        public List<MergeBigWatermelonLevelConfig> GetConfigs(int level)
        {
            return m_Dictionary.ContainsKey(level) ? m_Dictionary[level] : null;
        }
		#endregion
        
		public override Type ConfigType
        {
			get
			{
				return typeof(MergeBigWatermelonLevelConfig);
			}
		}

		public override string ConfigFile
        {
			get
			{
				return "Theme/MergeBigWatermelonLevelConfig";
			}
		}

		public override void EndInit()
        {
			base.EndInit();
			Instance = this;
		}
	}
}
