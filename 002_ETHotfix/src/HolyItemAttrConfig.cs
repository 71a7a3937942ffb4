/*
 * Describes a holy item attribute row: the upgrade cost as parallel arrays of item ids and counts,
 * a skill string, and float arrays for base and stage attributes. No category class or Config
 * attribute is declared alongside it, so no data file path or static Instance is set here. Fields
 * are filled lazily: each getter runs Initialize, which on its first call reads the five columns
 * by name.
 */
using ETModel;

namespace ETHotfix
{
    public class HolyItemAttrConfig : IConfig
    {
        #region Fields

        /// <summary>
        /// 升级消耗
        /// </summary>
        protected int[] m_UpgradeItem;

        /// <summary>
        /// 升级消耗
        /// </summary>
        protected int[] m_UpgradeItemCount;

        /// <summary>
        /// 技能
        /// </summary>
        protected string m_Skill;

        /// <summary>
        /// 基础属性
        /// </summary>
        protected float[] m_BaseAttr;

        /// <summary>
        /// 升阶属性
        /// </summary>
        protected float[] m_StageAttr;

        #endregion

        #region Properties

        /// <summary>
        /// 升级消耗
        /// </summary>
        public int[] UpgradeItem { get { Initialize(); return m_UpgradeItem; } protected set { m_UpgradeItem = value; } }

        /// <summary>
        /// 升级消耗
        /// </summary>
        public int[] UpgradeItemCount { get { Initialize(); return m_UpgradeItemCount; } protected set { m_UpgradeItemCount = value; } }

        /// <summary>
        /// 技能
        /// </summary>
        public string Skill { get { Initialize(); return m_Skill; } protected set { m_Skill = value; } }

        /// <summary>
        /// 基础属性
        /// </summary>
        public float[] BaseAttr { get { Initialize(); return m_BaseAttr; } protected set { m_BaseAttr = value; } }

        /// <summary>
        /// 升阶属性
        /// </summary>
        public float[] StageAttr { get { Initialize(); return m_StageAttr; } protected set { m_StageAttr = value; } }

        #endregion

        public HolyItemAttrConfig()
        {
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
                return false;

            // UpgradeItem and UpgradeItemCount come from separate columns as independent arrays;
            // matching an id to its count by index depends on the data giving both the same
            // length.
            UpgradeItem = QueryIntArrayS("UpgradeItem");
            UpgradeItemCount = QueryIntArrayS("UpgradeItemCount");
            Skill = QueryString("Skill");
            // The two attribute columns go through QueryFloatArrayS and become float arrays.
            BaseAttr = QueryFloatArrayS("BaseAttr");
            StageAttr = QueryFloatArrayS("StageAttr");

            return base.Initialize();
        }
    }
}
