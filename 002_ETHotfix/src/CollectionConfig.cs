/*
 * Describes one collectible: its quality, type, base and fixed attribute ids, decomposition item
 * and flags, all loaded lazily from its row. Validate passes each referenced attribute id through
 * CollectionAttrConfigCategory.Instance.Get and discards the result. CheckConfig logs attribute
 * names unknown to the player, attribute and extra-attribute tables, plus bad condition settings.
 * GetMaxStar reads the star cap for the quality from the grow table, and BuildFigure and
 * ParseFigure pack an id and a star into one int.
 */
using System;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
	public class CollectionConfig : DecomposeConfig
	{
		public const int MAX_FIGURE = 3;
		
		protected string m_Name;
		protected int m_Quality;
		protected CollectType m_Type;
		protected int[] m_BaseAttr;
		protected int[] m_FixedAttr;
		protected bool m_Disable;
		protected int m_ReviewReplace;
		protected int m_DItem;
		protected int m_DItemNum;
		protected bool m_IsThemeLimit;
		/// <summary>
		/// Only the lookups matter here, so any reaction to a missing id comes from Get itself.
		/// Null or empty arrays are skipped.
		/// </summary>
		public void Validate()
        {
            if (BaseAttr != null && BaseAttr.Length > 0)
            {
                foreach(var t in BaseAttr)
                {
                    var cnf = CollectionAttrConfigCategory.Instance.Get(t);
                }
            }
            if (FixedAttr != null && FixedAttr.Length > 0)
            {
                foreach (var t in FixedAttr)
                {
                    var cnf = CollectionAttrConfigCategory.Instance.Get(t);
                }
            }
        }

		/// <summary>
		/// Because of the Conditional attribute, the compiler drops call sites unless GAMEDEBUG is
		/// defined for them.
		/// </summary>
		[System.Diagnostics.Conditional("GAMEDEBUG")]
		private void CheckConfig()
        {
            if (BaseAttr != null)
            {
                foreach (var t in BaseAttr)
                {
                    var cnf = CollectionAttrConfigCategory.Instance.Get(t);
                    // Player attributes pass without further checks. Any other name must exist in
                    // the attribute table or, failing that, in the extra-attribute table.
                    if (!PlayerAttrConfigCategory.Instance.IsPlayerAttr(cnf.Attr))
                    {
                        var config = AttrConfigCategory.Instance.GetConfig(cnf.Attr);
                        if (config == null)
                        {
                            if (ExtAttrConfigCategory.Instance.GetConfig(cnf.Attr) == null)
                            {
                                Log.Error($"{SingleComponent<ItemHelper>.Instance.GetItemName(Id)}基础属性【{cnf.Attr}】配置错误");
                            }
                        }
                    }
                }
            }
            if (FixedAttr != null)
            {
                foreach (var t in FixedAttr)
                {
                    var cnf = CollectionAttrConfigCategory.Instance.Get(t) as CollectionAttrConfig;
                    if (!PlayerAttrConfigCategory.Instance.IsPlayerAttr(cnf.Attr))
                    {
                        var config = AttrConfigCategory.Instance.GetConfig(cnf.Attr);
                        if (config == null)
                        {
                            if (ExtAttrConfigCategory.Instance.GetConfig(cnf.Attr) == null)
                            {
                                Log.Error($"{SingleComponent<ItemHelper>.Instance.GetItemName(Id)}属性【{cnf.Attr}】配置错误");
                            }
                            // Skips the condition checks for names missing from the attribute
                            // table, including names found only in the extra-attribute table.
                            continue;
                        }

                        // A condition attribute must name a known condition and have a positive
                        // Require and Limit. Each failure logs separately, so one row can log up
                        // to three errors.
                        if (!string.IsNullOrEmpty(cnf.Cond))
                        {
                            var gaRequire = CollectionConditionConfigCategory.Instance.GetCollectionCondition(cnf.Cond);
                            if (gaRequire == GlobalAttrRequire.None)
                            {
                                Log.Error($"{SingleComponent<ItemHelper>.Instance.GetItemName(Id)}条件属性【{cnf.Cond}】配置错误");
                            }
                            if (cnf.Require <= 0)
                            {
                                Log.Error($"{SingleComponent<ItemHelper>.Instance.GetItemName(Id)}条件属性未配置【Require】");
                            }
                            if (cnf.Limit <= 0)
                            {
                                Log.Error($"{SingleComponent<ItemHelper>.Instance.GetItemName(Id)}条件属性未配置【Limit】");
                            }
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Special collections have no stars. Otherwise the cap comes from the grow config keyed by
        /// Quality, or 0 if there is none.
        /// </summary>
        public int GetMaxStar()
        {
            if (Type == CollectType.Special)
                return 0;
            var QualityConfig = CollectionGrowConfigCategory.Instance.Get(this.Quality);
            if (QualityConfig != null)
            {
                return QualityConfig.MaxStar;
            }
            return 0;
        }

        /// <summary>
        /// Packs the id into the low 16 bits and the star above them: id 1234 with star 2 gives
        /// 1234 | 131072 = 132306. The id must lie in 0..65535, or it bleeds into the star bits.
        /// </summary>
        public static int BuildFigure(int id, int star)
        {
            return id | (star << 16);
        }

        /// <summary>
        /// Reverses BuildFigure, so 132306 gives (1234, 2).
        /// </summary>
        public static (int, int) ParseFigure(int figure)
        {
            return (figure & 0xFFFF, figure >> 16);
        }

        public string Name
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
		public int Quality
		{
			get
			{
				Initialize();
				return m_Quality;
			}
			protected set
			{
				m_Quality = value;
			}
		}
		public CollectType Type
		{
			get
			{
				Initialize();
				return m_Type;
			}
			protected set
			{
				m_Type = value;
			}
		}
		public int[] BaseAttr
		{
			get
			{
				Initialize();
				return m_BaseAttr;
			}
			protected set
			{
				m_BaseAttr = value;
			}
		}
		public int[] FixedAttr
		{
			get
			{
				Initialize();
				return m_FixedAttr;
			}
			protected set
			{
				m_FixedAttr = value;
			}
		}
		public bool Disable
		{
			get
			{
				Initialize();
				return m_Disable;
			}
			protected set
			{
				m_Disable = value;
			}
		}
		public int ReviewReplace
		{
			get
			{
				Initialize();
				return m_ReviewReplace;
			}
			protected set
			{
				m_ReviewReplace = value;
			}
		}
		/// <summary>
		/// DItem and DItemNum override the DecomposeConfig members with values from this row.
		/// </summary>
		public override int DItem
		{
			get
			{
				Initialize();
				return m_DItem;
			}
			protected set
			{
				m_DItem = value;
			}
		}
		public override int DItemNum
		{
			get
			{
				Initialize();
				return m_DItemNum;
			}
			protected set
			{
				m_DItemNum = value;
			}
		}
		public bool IsThemeLimit
		{
			get
			{
				Initialize();
				return m_IsThemeLimit;
			}
			protected set
			{
				m_IsThemeLimit = value;
			}
		}

		public CollectionConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Returns false once loaded. The int arrays come from QueryIntArrayS, and Type is parsed
		/// into CollectType.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;
			Name = base.QueryString("Name");
			Quality = base.QueryInt("Quality");
			Type = base.QueryEnum<CollectType>("Type");
			BaseAttr = base.QueryIntArrayS("BaseAttr");
			FixedAttr = base.QueryIntArrayS("FixedAttr");
			Disable = base.QueryBoolean("Disable");
			ReviewReplace = base.QueryInt("ReviewReplace");
			DItem = base.QueryInt("DItem");
			DItemNum = base.QueryInt("DItemNum");
			IsThemeLimit = base.QueryBoolean("IsThemeLimit");
			return base.Initialize();
		}
	}
}
