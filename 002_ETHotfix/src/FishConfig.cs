/*
 * Describes one fish, with its quality, growth group, and size and price ranges. The helpers read
 * per-quality tables: FishQualityConfigCategory for the diamond and extra reward, and
 * FishQualityAttrConfigCategory for the attribute rows of each level. Price and size are drawn at
 * random through RandomX.I.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// FishConfig is Config
    /// </summary>
    public class FishConfig : ETModel.IConfig
    {
        protected int m_GrowGroup;
        protected int m_Quality;
        protected int m_MinSize;
        protected int m_MaxSize;
        protected int m_MinPrice;
        protected int m_MaxPrice;

        /// <summary>
        /// Unlike GetExtBonus, this needs a FishQualityConfig row for the quality, because the
        /// result is used without a null check.
        /// </summary>
        public int GetBonusDiamond()
        {
            var config = FishQualityConfigCategory.Instance.Get(Quality);
            return config.Diamond;
        }

        /// <summary>
        /// With no row for the quality, the result is (0, 0).
        /// </summary>
        public (int id, int num) GetExtBonus()
        {
            var config = FishQualityConfigCategory.Instance.Get(Quality);
            return (config?.BonusItem ?? 0, config?.BonusNum ?? 0);
        }

        /// <summary>
        /// Green quality or lower is always size 1. Above that, a price is drawn in the configured
        /// range and mapped linearly onto the size range with integer division. Example: price
        /// 10–20, size 100–200, a draw of 15 gives (5*100)/10+100 = 150. This draw is separate from
        /// GetFishPrice's. MaxPrice must differ from MinPrice, or the division throws.
        /// </summary>
        public int GetFishSize()
        {
            if (QualityExtension.IsQualitySmallerOrEqual(Quality, ETHotfix.Quality.Green))
                return 1;
            return (RandomX.I.Next(MinPrice, MaxPrice + 1) - MinPrice) * (MaxSize - MinSize) / (MaxPrice - MinPrice) + MinSize;
        }

        public int GetFishPrice()
        {
            return RandomX.I.Next(MinPrice, MaxPrice + 1);
        }

        /// <summary>
        /// Green quality or lower has no levels. Above Orange, the attribute group is keyed by the
        /// fish Id; otherwise by Quality. GrowGroup is not consulted here, but GetAttrConfig does
        /// use it.
        /// </summary>
        public int GetMaxLevel()
        {
            if (QualityExtension.IsQualitySmallerOrEqual(Quality, ETHotfix.Quality.Green))
                return 0;
            var attr = FishQualityAttrConfigCategory.Instance.GetGroup(QualityExtension.IsQualityGreater(Quality, ETHotfix.Quality.Orange) ? Id : Quality);
            return attr.Count;
        }

        public FishQualityAttrConfig GetAttrConfig(int level)
        {
            // The group key is the fish Id above Orange; otherwise it is GrowGroup when positive,
            // and Quality when GrowGroup is not.
            var attr = FishQualityAttrConfigCategory.Instance.GetGroup(QualityExtension.IsQualityGreater(Quality, ETHotfix.Quality.Orange) ? Id : (GrowGroup > 0 ? m_GrowGroup : Quality));
            // Levels are 1-based: level 1 reads Configs[0], and a level above Count gives null. A
            // level below 1 indexes out of range.
            if (level > attr.Count)
                return null;
            return attr.Configs[level - 1] as FishQualityAttrConfig;
        }

        public System.Collections.Generic.IReadOnlyDictionary<string, Fix64> GetAttrDic(int level)
        {
            var attrConfig = GetAttrConfig(level);
            // When no row exists for the level, the shared EmptyAttrs is returned.
            if (attrConfig == null)
                return MultiAttrConfigHelper.EmptyAttrs;
            return attrConfig.GetAttrs();
        }

        /// <summary>
        /// Every getter below calls Initialize before returning its field.
        /// </summary>
        public int GrowGroup
        {
            get
            {
                this.Initialize();
                return this.m_GrowGroup;
            }
            protected set { this.m_GrowGroup = value; }
        }
        public int Quality
        {
            get
            {
                this.Initialize();
                return this.m_Quality;
            }
            protected set { this.m_Quality = value; }
        }
        public int MinSize
        {
            get
            {
                this.Initialize();
                return this.m_MinSize;
            }
            protected set { this.m_MinSize = value; }
        }
        public int MaxSize
        {
            get
            {
                this.Initialize();
                return this.m_MaxSize;
            }
            protected set { this.m_MaxSize = value; }
        }
        public int MinPrice
        {
            get
            {
                this.Initialize();
                return this.m_MinPrice;
            }
            protected set { this.m_MinPrice = value; }
        }
        public int MaxPrice
        {
            get
            {
                this.Initialize();
                return this.m_MaxPrice;
            }
            protected set { this.m_MaxPrice = value; }
        }


        /// <summary>
        /// Marks this row as carrying no bonus data.
        /// </summary>
        public FishConfig()
        {
            m_HasBonus = false;
        }
        public override bool Initialize()
        {
            if (m_Initialized)
                return false;

            // The fields are filled through setters so that no getter re-enters Initialize before
            // the flag is set.
            GrowGroup = this.QueryInt("GrowGroup");
            Quality = this.QueryInt("Quality");
            MinSize = this.QueryInt("MinSize");
            MaxSize = this.QueryInt("MaxSize");
            MinPrice = this.QueryInt("MinPrice");
            MaxPrice = this.QueryInt("MaxPrice");
            return base.Initialize();
        }
    }
}
