/*
 * Holds one row of a present-draw table with the integer columns No, DrawItem and DrawNum. Each
 * getter first calls Initialize, so the first read of any property fills all three fields from the
 * row, and later reads return the cached values.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemePresentDrawConfig_04 : ThemeConfig, IThemePresentDrawConfig
    {
        #region Base
        protected int m_No;
        public override int No
        {
            get
            {
                // Reading No alone still loads DrawItem and DrawNum too, because Initialize fills
                // every field at once.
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

        public ThemePresentDrawConfig_04()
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
            // Values go through the protected setters, which do not call Initialize, so filling
            // the fields here cannot re-enter this method.
            No = QueryInt("No");
            DrawItem = QueryInt("DrawItem");
            DrawNum = QueryInt("DrawNum");
            // The first load returns whatever base.Initialize returns, while a repeat call returns
            // false from the early exit above.
            return base.Initialize();
        }

    }
}
