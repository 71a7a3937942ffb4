/*
 * Holds one red-packet row with Loops and No read as integers and Name read as a string. Each
 * getter calls Initialize first, so the first read of any property loads all three columns, and
 * later reads return the cached fields.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeRedPacketConfig : ThemeConfig
    {
        #region Base
        protected int m_Loops;
        public override int Loops
        {
            get
            {
                // Loops, No and Name override inherited ThemeConfig members, so code working
                // through the base type also triggers this load.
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

        public ThemeRedPacketConfig()
        {
            // Rows of this type are marked as carrying no bonus data.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            // The setters do not call Initialize, so these assignments cannot re-enter it. A
            // repeat call exits above with false.
            Loops = QueryInt("Loops");
            No = QueryInt("No");
            Name = QueryString("Name");
            // The first load returns base.Initialize's result.
            return base.Initialize();
        }

    }
}
