/*
 * Holds one present-draw row whose No, DrawItem and DrawNum columns are read as integers. Any
 * getter calls Initialize first, so the first property read loads the entire row and later reads
 * reuse the stored fields.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemePresentDrawConfig_06 : ThemeConfig, IThemePresentDrawConfig
    {
        #region Base
        protected int m_No;
        public override int No
        {
            get
            {
                // A call made when m_Initialized is already true returns early and does not reread
                // the columns.
                Initialize();
                return m_No;
            }

            protected set
            {
                m_No = value;
            }
        }
        protected int m_DrawItem;
        public int DrawItem
        {
            get
            {
                Initialize();
                return m_DrawItem;
            }

            protected set
            {
                m_DrawItem = value;
            }
        }
        protected int m_DrawNum;
        public int DrawNum
        {
            get
            {
                Initialize();
                return m_DrawNum;
            }

            protected set
            {
                m_DrawNum = value;
            }
        }
        #endregion

        public ThemePresentDrawConfig_06()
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
            // Assigning through the setters is safe from recursion because none of them calls
            // Initialize.
            No = QueryInt("No");
            DrawItem = QueryInt("DrawItem");
            DrawNum = QueryInt("DrawNum");
            // The first load reports base.Initialize's result, and repeat calls report false.
            return base.Initialize();
        }

    }
}
