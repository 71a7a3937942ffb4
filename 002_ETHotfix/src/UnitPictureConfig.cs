/*
 * Holds one row of the unit picture table: the quality it belongs to, its level Lv, the quality it
 * raises the unit to (ToQuality), and the Hp, Atk, Def and Score it adds. Every getter calls
 * Initialize first, so columns are read from the row on first access. Initialize returns false
 * without rereading once m_Initialized is set. UnitPictureConfigCategory groups these rows by
 * Quality and sums their stat columns up to a picture level.
 */
using System;

namespace ETHotfix
{
    public class UnitPictureConfig : ETModel.IConfig
    {
        #region 字段属性

		protected int m_Quality;

		/// <summary>
        /// 品质
        /// </summary>
		public int Quality
		{
			get
			{
				Initialize();
				return this.m_Quality;
			}
			protected set
			{
				this.m_Quality = value;
			}
		}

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

		/// <summary>
		/// Zero means the row does not change quality, and GetPictureStar then falls back to
		/// Quality.
		/// </summary>
		protected int m_ToQuality;

		/// <summary>
        /// 品质
        /// </summary>
		public int ToQuality
		{
			get
			{
				Initialize();
				return this.m_ToQuality;
			}
			protected set
			{
				this.m_ToQuality = value;
			}
		}

		protected int m_Hp;

		/// <summary>
        /// 属性
        /// </summary>
		public int Hp
		{
			get
			{
				Initialize();
				return this.m_Hp;
			}
			protected set
			{
				this.m_Hp = value;
			}
		}

		protected int m_Atk;

		/// <summary>
        /// 属性
        /// </summary>
		public int Atk
		{
			get
			{
				Initialize();
				return this.m_Atk;
			}
			protected set
			{
				this.m_Atk = value;
			}
		}

		protected int m_Def;

		/// <summary>
        /// 属性
        /// </summary>
		public int Def
		{
			get
			{
				Initialize();
				return this.m_Def;
			}
			protected set
			{
				this.m_Def = value;
			}
		}

		protected int m_Score;

		/// <summary>
        /// 评分
        /// </summary>
		public int Score
		{
			get
			{
				Initialize();
				return this.m_Score;
			}
			protected set
			{
				this.m_Score = value;
			}
		}

        #endregion

        /// <summary>
        /// Picture rows carry no bonus items, unlike the picture reward rows.
        /// </summary>
        public UnitPictureConfig() : base()
        {
            this.m_HasBonus = false;
        }

        /// <summary>
        /// Writes through the protected setters; each column name passed to QueryInt must match the
        /// table's header.
        /// </summary>
        public override Boolean Initialize()
        {
            if (this.m_Initialized)
            {
                return false;
            }
            this.Quality = this.QueryInt("Quality");
            this.Lv = this.QueryInt("Lv");
            this.ToQuality = this.QueryInt("ToQuality");
            this.Hp = this.QueryInt("Hp");
            this.Atk = this.QueryInt("Atk");
            this.Def = this.QueryInt("Def");
            this.Score = this.QueryInt("Score");

            return base.Initialize();
        }
    }
}
