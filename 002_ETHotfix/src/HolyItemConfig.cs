/*
 * Describes a holy item: its name, maximum level, icon, description and two string arrays for base
 * and stage attributes. As with HolyItemAttrConfig, no category class is declared here, so no data
 * file path or static Instance is set. The constructor marks rows as carrying no bonus, and each
 * getter calls Initialize, which reads the six columns by name on its first run.
 */
using ETModel;

namespace ETHotfix
{
    public class HolyItemConfig : IConfig
    {
        #region Fields

        /// <summary>
        /// 名字
        /// </summary>
        protected string m_Name;

        /// <summary>
        /// 最大等级
        /// </summary>
        protected int m_MaxLevel;

        /// <summary>
        /// 图标
        /// </summary>
        protected string m_Icon;

        /// <summary>
        /// 描述
        /// </summary>
        protected string m_Desc;

        /// <summary>
        /// 基础属性
        /// </summary>
        protected string[] m_HolyItemBaseAttr;

        /// <summary>
        /// 升阶属性
        /// </summary>
        protected string[] m_HolyItemStageAttr;

        #endregion

        #region Properties

        /// <summary>
        /// 名字
        /// </summary>
        public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }

        /// <summary>
        /// 最大等级
        /// </summary>
        public int MaxLevel { get { Initialize(); return m_MaxLevel; } protected set { m_MaxLevel = value; } }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get { Initialize(); return m_Icon; } protected set { m_Icon = value; } }

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }

        /// <summary>
        /// 基础属性
        /// </summary>
        public string[] HolyItemBaseAttr { get { Initialize(); return m_HolyItemBaseAttr; } protected set { m_HolyItemBaseAttr = value; } }

        /// <summary>
        /// 升阶属性
        /// </summary>
        public string[] HolyItemStageAttr { get { Initialize(); return m_HolyItemStageAttr; } protected set { m_HolyItemStageAttr = value; } }

        #endregion

        public HolyItemConfig()
        {
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            // The guard makes later calls return false without touching the columns, which is what
            // lets every getter call Initialize freely.
            if (m_Initialized)
                return false;

            Name = QueryString("Name");
            MaxLevel = QueryInt("MaxLevel");
            Icon = QueryString("Icon");
            Desc = QueryString("Desc");
            // Both attribute lists are read with QueryStringArrayS and stay as raw strings; this
            // class does not parse them into numbers, unlike the float arrays of
            // HolyItemAttrConfig.
            HolyItemBaseAttr = QueryStringArrayS("HolyItemBaseAttr");
            HolyItemStageAttr = QueryStringArrayS("HolyItemStageAttr");

            return base.Initialize();
        }
    }
}
