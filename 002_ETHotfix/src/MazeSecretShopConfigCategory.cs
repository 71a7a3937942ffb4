/*
 * Loads the maze secret shop table and builds two chapter indexes from it: the row ids in each
 * chapter, and the rows in each chapter and slot. Both lookups fall back to lower chapters when
 * the requested chapter has no rows, walking down to chapter 1. A chapter above the last defined
 * one therefore reuses the nearest defined chapter below it. Chapter 1 is the last resort and must
 * exist, or the final lookups throw. m_DicIds and m_SlotDic stay null until OnInitialized runs,
 * and Instance is set in EndInit.
 */
using System;
using System.Collections.Generic;
namespace ETHotfix
{
	[ETModel.Config(-1073741568)]
	public class MazeSecretShopConfigCategory : ETModel.ACategory<MazeSecretShopConfig>
	{
                /// <summary>
                /// Chapter to the Id of every row in that chapter.
                /// </summary>
                Dictionary<int, List<int>> m_DicIds;

        /// <summary>
        /// Chapter, then Slot, to the rows offered in that slot.
        /// </summary>
        Dictionary<int, Dictionary<int, List<MazeSecretShopConfig>>> m_SlotDic;

        public static MazeSecretShopConfigCategory Instance;

        #region after
        protected override void OnInitialized()
        {
			base.OnInitialized();
            m_DicIds = new Dictionary<int, List<int>>();
            m_SlotDic = new Dictionary<int, Dictionary<int, List<MazeSecretShopConfig>>>();
            // Both indexes are filled in the same pass, so each row appears once in each; missing
            // levels of the nested map are created on first use.
            dict.Foreach((key, c) =>
            {
                if (!m_DicIds.ContainsKey(c.Chapter))
                {
                    m_DicIds.Add(c.Chapter,new List<int>());
                }
                m_DicIds[c.Chapter].Add(c.Id);

                if (!m_SlotDic.ContainsKey(c.Chapter))
                {
                    m_SlotDic.Add(c.Chapter, new Dictionary<int, List<MazeSecretShopConfig>>());
                }

                if (!m_SlotDic[c.Chapter].ContainsKey(c.Slot))
                {
                    m_SlotDic[c.Chapter].Add(c.Slot, new List<MazeSecretShopConfig>());
                }
                m_SlotDic[c.Chapter][c.Slot].Add(c);
            });
        }

        /// <summary>
        /// Returns the id list of the highest chapter at or below chapter that has rows. With rows
        /// in chapters 1 and 3, chapter 5 gives chapter 3's list and chapter 2 gives chapter 1's
        /// list. For chapter 0 or below the loop never runs and chapter 1 is used. The cached list
        /// itself is returned, so changing it changes later results.
        /// </summary>
        public List<int> GetAllShop(int chapter)
        {
            for (int i = chapter; i > 0; i--)
            {
                if (m_DicIds.ContainsKey(i))
                {
                    return m_DicIds[i];
                }
            }

            return m_DicIds[1];
        }

        /// <summary>
        /// Walks chapters from chapter down to 1. In the first chapter that exists, the requested
        /// slot wins if it has rows. Otherwise the first non-empty slot among 0 to 3 in that same
        /// chapter is returned, before any lower chapter is tried. So chapter 3 without slot 2
        /// yields chapter 3's slot 0, not chapter 2's slot 2. The fallback never picks a slot above
        /// 3.
        /// </summary>
        public List<MazeSecretShopConfig> GetConfigBySlot(int chapter,int slot)
        {
            for (int i = chapter; i > 0; i--)
            {
                if (m_SlotDic.ContainsKey(i))
                {
                    var slotConfigs = m_SlotDic[i];
                    if (slotConfigs.ContainsKey(slot) && slotConfigs[slot] != null && slotConfigs[slot].Count>0)
                    {
                        return slotConfigs[slot];
                    }

                    for (int j = 0; j < 4; j++)
                    {
                        if (slotConfigs.ContainsKey(j) && slotConfigs[j] != null && slotConfigs[j].Count > 0)
                        {
                            return slotConfigs[j];
                        }
                    }
                }
            }
            // Reached only when no chapter from chapter down to 1 has a usable slot; throws
            // KeyNotFoundException if chapter 1 or its slot 0 is absent.
            return m_SlotDic[1][0];
        }
		#endregion
        
		public override Type ConfigType
        {
			get
			{
				return typeof(MazeSecretShopConfig);
			}
		}

		public override string ConfigFile
        {
			get
			{
				return "MazeSecretShopConfig";
			}
		}

		public override void EndInit()
        {
			base.EndInit();
			Instance = this;
		}
	}
	public class MazeSecretShopConfig : ETModel.IConfig
	{
				protected int m_Chapter;
				protected int m_CostItem;
				protected int m_CostCount;
				protected int m_BonusId1;
				protected int m_BonusNum1;
				protected int m_Discount;
				protected int m_Slot;
				/// <summary>
		/// 章节
		/// </summary>
		public int Chapter
		{
			get
			{
				Initialize();
				return m_Chapter;
			}
            protected set
            {
				m_Chapter = value;
			}
		}
				/// <summary>
		/// 商品价格道具ID
		/// </summary>
		public int CostItem
		{
			get
			{
				Initialize();
				return m_CostItem;
			}
            protected set
            {
				m_CostItem = value;
			}
		}
				/// <summary>
		/// 商品价格
		/// </summary>
		public int CostCount
		{
			get
			{
				Initialize();
				return m_CostCount;
			}
            protected set
            {
				m_CostCount = value;
			}
		}
				/// <summary>
		/// 商品类型
		/// </summary>
		public int BonusId1
		{
			get
			{
				Initialize();
				return m_BonusId1;
			}
            protected set
            {
				m_BonusId1 = value;
			}
		}
				/// <summary>
		/// 商品数量
		/// </summary>
		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
            protected set
            {
				m_BonusNum1 = value;
			}
		}
				/// <summary>
		/// 折扣
		/// </summary>
		public int Discount
		{
			get
			{
				Initialize();
				return m_Discount;
			}
            protected set
            {
				m_Discount = value;
			}
		}
				/// <summary>
		/// 槽位
		/// </summary>
		public int Slot
		{
			get
			{
				Initialize();
				return m_Slot;
			}
            protected set
            {
				m_Slot = value;
			}
		}
				public MazeSecretShopConfig()
        {
			m_HasBonus = true;
		}

		public override bool Initialize()
        {
			if (m_Initialized)
			{
				return false;
			}
						Chapter = QueryInt("Chapter");
						CostItem = QueryInt("CostItem");
						CostCount = QueryInt("CostCount");
						BonusId1 = QueryInt("BonusId1");
						BonusNum1 = QueryInt("BonusNum1");
						Discount = QueryInt("Discount");
						Slot = QueryInt("Slot");
			return base.Initialize();
		}


				}
}
