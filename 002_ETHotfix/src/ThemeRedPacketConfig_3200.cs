/*
 * Holds one red-packet row for the _3200 table: Loops and No as integers and Name as a string. Any
 * getter calls Initialize first, so the first read of any property fills all three fields, and
 * later reads return the cached values.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeRedPacketConfig_3200 : ThemeConfig
    {
        #region Base
        protected int m_Loops;
        public override int Loops
        {
            get
            {
                // When m_Initialized is already true, Initialize exits at once and this getter
                // returns the stored field.
                Initialize();
                return m_Loops;
            }

            protected set
            {
                m_Loops = value;
            }
        }
        protected int m_No;
        public override int No
        {
            get
            {
                Initialize();
                return m_No;
            }

            protected set
            {
                m_No = value;
            }
        }
        protected string m_Name;
        public override string Name
        {
            get
            {
                Initialize();
                return m_Name;
            }

            protected set
            {
                m_Name = value;
            }
        }
        #endregion

        public ThemeRedPacketConfig_3200()
        {
            // Marks this row type as carrying no bonus data.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            // The setters only store values and do not call Initialize, so these assignments
            // cannot re-enter it.
            Loops = QueryInt("Loops");
            No = QueryInt("No");
            Name = QueryString("Name");
            // The first load returns base.Initialize's result. Later calls return false.
            return base.Initialize();
        }

    }
}
