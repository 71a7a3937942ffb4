/*
 * Holds one row of the picture reward table: the reward level Lv, the picture score NeedScore it
 * needs, and one bonus item given by type, count and item id. As with the other rows, each getter
 * calls Initialize. Initialize reads every column once and skips the read when m_Initialized is
 * already set.
 */
using System;

namespace ETHotfix
{
    public class UnitPictureRewardConfig : ETModel.IConfig
    {
        #region 字段属性

		protected int m_Lv;

		/// <summary>
        /// 等级
        /// </summary>
		public int Lv
		{
			get
			{
				Initialize();
				return this.m_Lv;
			}
			protected set
			{
				this.m_Lv = value;
			}
		}

		protected int m_NeedScore;

		/// <summary>
        /// NeedScore
        /// </summary>
		public int NeedScore
		{
			get
			{
				Initialize();
				return this.m_NeedScore;
			}
			protected set
			{
				this.m_NeedScore = value;
			}
		}

		protected ETModel.ItemType m_BonusType1;

		/// <summary>
        /// 奖励类型1
        /// </summary>
		public ETModel.ItemType BonusType1
		{
			get
			{
				Initialize();
				return m_BonusType1;
			}
			protected set
			{
				m_BonusType1 = value;
			}
		}

		protected Int32 m_BonusNum1;

		/// <summary>
        /// 数量1
        /// </summary>
		public Int32 BonusNum1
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

		protected Int32 m_BonusId1;

		/// <summary>
        /// 物品Id
        /// </summary>
		public Int32 BonusId1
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

        #endregion

        /// <summary>
        /// Unlike the picture and power rows, this row sets m_HasBonus to true.
        /// </summary>
        public UnitPictureRewardConfig() : base()
        {
            this.m_HasBonus = true;
        }

        public override Boolean Initialize()
        {
            if (this.m_Initialized)
            {
                return false;
            }
            this.Lv = this.QueryInt("Lv");
            this.NeedScore = this.QueryInt("NeedScore");
            // The bonus type column is parsed into the ItemType enum rather than read as an int.
            this.BonusType1 = this.QueryEnum<ETModel.ItemType>("BonusType1");
            this.BonusNum1 = this.QueryInt("BonusNum1");
            this.BonusId1 = this.QueryInt("BonusId1");

            return base.Initialize();
        }
    }
}
