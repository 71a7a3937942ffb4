/*
 * Looks up link-skill rows keyed by Id to convert between a link quality and a link skill level in
 * both directions. EndInit publishes the loaded table through the static Instance that other
 * categories call.
 */
using System;

namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class UnitLinkSkillConfigCategory : ETModel.ACategory<UnitLinkSkillConfig>
    {
        public static UnitLinkSkillConfigCategory Instance;

        /// <summary>
        /// Scans rows in dictionary enumeration order, so the result depends on that order. A row
        /// for which IsQualitySmaller(quality, LinkQuality) holds gives the previous Id, and an
        /// exact match gives that row's Id. If no row stops the scan, the result is MaxId.
        /// </summary>
        public int GetSkillLv(int quality)
        {
            foreach (UnitLinkSkillConfig pairs in dict.Values)
            {
                if (ETModel.SingleComponent<CollectionUtil>.Instance.IsQualitySmaller(quality, pairs.LinkQuality))
                {
                    return pairs.Id - 1;
                }
                if (quality == pairs.LinkQuality)
                {
                    return pairs.Id;
                }
            }
            return MaxId;
        }

        /// <summary>
        /// Linear search by Id; -1 means no row has that Id.
        /// </summary>
        public int GetSkillQuality(int skillLv)
        {
            foreach (UnitLinkSkillConfig pairs in dict.Values)
            {
                if (pairs.Id == skillLv)
                {
                    return pairs.LinkQuality;
                }
            }
            return -1;
        }
        
        #region 配置类


        public override Type ConfigType
        {
            get
            {
                return typeof(ETHotfix.UnitLinkSkillConfig);
            }
        }

        public override String ConfigFile
        {
            get
            {
                return "Unit/UnitLinkSkillConfig";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
        #endregion
    }
}
