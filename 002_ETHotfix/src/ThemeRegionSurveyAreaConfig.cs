/*
 * Holds one region-survey area row: Group, Order and TaskPool read as integers, and NameKey and
 * EnvironmentKey read as strings. Each getter calls Initialize before returning its field, so the
 * first read of any property fills all five fields, and later reads return the cached values. The
 * class derives from IConfig directly rather than from ThemeConfig.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeRegionSurveyAreaConfig : IConfig
    {
        /// <summary>
        /// Group and Order are kept exactly as read, and this class does not sort or group rows by
        /// them.
        /// </summary>
        protected int m_Group;
        public int Group
        {
            get
            {
                Initialize();
                return m_Group;
            }

            protected set
            {
                m_Group = value;
            }
        }
        protected int m_Order;
        public int Order
        {
            get
            {
                Initialize();
                return m_Order;
            }

            protected set
            {
                m_Order = value;
            }
        }
        /// <summary>
        /// NameKey and EnvironmentKey hold the raw strings from the row, and nothing here resolves
        /// them into display text.
        /// </summary>
        protected string m_NameKey;
        public string NameKey
        {
            get
            {
                Initialize();
                return m_NameKey;
            }

            protected set
            {
                m_NameKey = value;
            }
        }
        protected string m_EnvironmentKey;
        public string EnvironmentKey
        {
            get
            {
                Initialize();
                return m_EnvironmentKey;
            }

            protected set
            {
                m_EnvironmentKey = value;
            }
        }
        protected int m_TaskPool;
        public int TaskPool
        {
            get
            {
                Initialize();
                return m_TaskPool;
            }

            protected set
            {
                m_TaskPool = value;
            }
        }

        public ThemeRegionSurveyAreaConfig()
        {
            // Rows of this type are marked as carrying no bonus data.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            // When m_Initialized is already true, the method returns false and leaves every field
            // as it is.
            if (m_Initialized)
            {
                return false;
            }
            // Integers come from QueryInt and strings from QueryString. The setters do not call
            // Initialize, so these assignments cannot recurse into this method.
            Group = QueryInt("Group");
            Order = QueryInt("Order");
            NameKey = QueryString("NameKey");
            EnvironmentKey = QueryString("EnvironmentKey");
            TaskPool = QueryInt("TaskPool");
            // The first load returns whatever base.Initialize returns.
            return base.Initialize();
        }

    }
}
