/*
 * Holds one forge level's experience values, the part level range it can produce and one weight
 * per level in that range, and draws a part level from those weights. InitializeLevelWeights is
 * called by the category after loading. It caches the weight sum that SelectPartLevel needs.
 */
using ETModel;

namespace ETHotfix
{
    public class PartExForgeLevelConfig : IConfig
    {
        protected int m_NeedExp; // 升到下一级所需经验
        protected int m_ForgeExp; // 每次铸造获得的铸造经验
        protected int m_MinPartLevel; // 该等级可能产出的组件等级下限
        protected int m_MaxPartLevel; // 该等级可能产出的组件等级上限
        protected int[] m_LevelWeights; // 组件等级区间内各等级的权重数组（按升序，长度=MaxPartLevel-MinPartLevel+1）

        // 按该铸造机等级的抽取权重总和（在配置加载后由配置类预计算，运行时不再重复遍历数组）
        public int TotalLevelWeight { get; private set; }

        internal void InitializeLevelWeights()
        {
            // Sums positive weights only, so [0, 5, -1, 5] gives 10 and a null array gives 0.
            TotalLevelWeight = 0;
            if (LevelWeights == null)
            {
                return;
            }

            foreach (int weight in LevelWeights)
            {
                if (weight > 0)
                {
                    TotalLevelWeight += weight;
                }
            }
        }

        // 按该铸造机等级的等级权重随机抽取本次铸造产出的组件等级（权重总和为0或数组缺失则返回0作保护）
        public int SelectPartLevel()
        {
            if (LevelWeights == null || LevelWeights.Length == 0 || TotalLevelWeight <= 0)
            {
                return 0;
            }

            int index = RandomX.I.Select(LevelWeights, TotalLevelWeight);
            // The index is an offset from MinPartLevel: with MinPartLevel 3 and weights [0, 5, 5],
            // index 1 gives level 4. The array length is checked against the level range only in
            // the category's Validate.
            return index < 0 ? 0 : MinPartLevel + index;
        }

        public int NeedExp { get { Initialize(); return m_NeedExp; } protected set { m_NeedExp = value; } }

        public int ForgeExp { get { Initialize(); return m_ForgeExp; } protected set { m_ForgeExp = value; } }

        public int MinPartLevel { get { Initialize(); return m_MinPartLevel; } protected set { m_MinPartLevel = value; } }

        public int MaxPartLevel { get { Initialize(); return m_MaxPartLevel; } protected set { m_MaxPartLevel = value; } }

        public int[] LevelWeights { get { Initialize(); return m_LevelWeights; } protected set { m_LevelWeights = value; } }

        public PartExForgeLevelConfig()
        {
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized) { return false; }

            NeedExp = QueryInt("NeedExp");
            ForgeExp = QueryInt("ForgeExp");
            MinPartLevel = QueryInt("MinPartLevel");
            MaxPartLevel = QueryInt("MaxPartLevel");
            LevelWeights = QueryIntArrayS("LevelWeights");
            return base.Initialize();
        }
    }
}
