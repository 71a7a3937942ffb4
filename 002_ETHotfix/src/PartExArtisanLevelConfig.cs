/*
 * Holds one artisan level's upgrade cost, upgrade time and nine quality weights, and draws a part
 * quality from those weights. The weight sum is cached by InitializeQualityWeights, which the
 * category calls after loading. SelectQuality depends on that sum being computed first.
 */
using ETModel;

namespace ETHotfix
{
    public class PartExArtisanLevelConfig : IConfig
    {
        protected int m_NeedEssence; // 升到下一级需要的精华量
        protected int m_UpgradeSeconds; // 升级耗时（秒）
        protected int[] m_QualityWeights; // 产出组件的各品质权重

        // 九个品质权重的总和，在配置加载后由配置表统一预计算。
        public int TotalQualityWeight { get; private set; }

        internal void InitializeQualityWeights()
        {
            // Only positive weights are added, so [0, 10, 30] sums to 40 and a null array leaves
            // the sum at 0.
            TotalQualityWeight = 0;
            if (QualityWeights == null) { return; }

            foreach (int weight in QualityWeights)
            {
                if (weight > 0)
                {
                    TotalQualityWeight += weight;
                }
            }
        }

        // 按当前工匠等级配置的品质权重抽取产出组件的品质。
        public PartExQuality SelectQuality()
        {
            // Falls back to None when the sum was never computed or the array does not have
            // exactly QualityCount entries.
            if (QualityWeights == null || QualityWeights.Length != PartExArtisanLevelConfigCategory.QualityCount || TotalQualityWeight <= 0)
            {
                return PartExQuality.None;
            }

            int index = RandomX.I.Select(QualityWeights, TotalQualityWeight);
            // Quality values start at 1, so index 0 maps to quality 1 and index 8 to quality 9. A
            // negative index means nothing was picked.
            return index < 0 ? PartExQuality.None : (PartExQuality)(index + 1);
        }

        public int NeedEssence
        {
            get { Initialize(); return m_NeedEssence; }
            protected set { m_NeedEssence = value; }
        }

        public int UpgradeSeconds
        {
            get { Initialize(); return m_UpgradeSeconds; }
            protected set { m_UpgradeSeconds = value; }
        }

        public int[] QualityWeights
        {
            get { Initialize(); return m_QualityWeights; }
            protected set { m_QualityWeights = value; }
        }

        public PartExArtisanLevelConfig()
        {
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized) { return false; }

            NeedEssence = QueryInt("NeedEssence");
            UpgradeSeconds = QueryInt("UpgradeSeconds");
            QualityWeights = QueryIntArrayS("QualityWeights");
            return base.Initialize();
        }
    }
}
