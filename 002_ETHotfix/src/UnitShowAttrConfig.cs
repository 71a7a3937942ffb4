/*
 * Builds a list per unit type of the attributes to show, ordered by each row's Sort value.
 * OnInitialized seeds six fixed lists, then expands each row's UnitTypes. Hero fans out to Guard
 * and Charger, Part fans out to Army, Armor and Turret, and any other type goes to its own list.
 * Each list is then sorted by a score computed from Sort. GetUnitAttr returns the prepared list,
 * and UAttrInfo pairs an attribute with its sort key.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Holds one attribute and sort key as placed into a unit type's list. A row fanned out to
    /// several types gets a separate instance per type.
    /// </summary>
    public class UAttrInfo
    {
        public UnitAttribute UnitAttribute;
        public int Sort;

        public static UAttrInfo Create(UnitAttribute unitAttribute, int sort)
        {
            UAttrInfo data = new UAttrInfo();
            data.UnitAttribute = unitAttribute;
            data.Sort = sort;
            return data;
        }
    }

    [Config((int)ETModel.ConfigType.High)]
	public class UnitShowAttrConfigCategory : ACategory<UnitShowAttrConfig>
	{
        Dictionary<UnitType, List<UAttrInfo>> m_UnitAttrs;

		public static UnitShowAttrConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();

            // Only these six types are keys. A row naming any other type except Hero or Part
            // reaches the default branch, and the dictionary indexer then throws
            // KeyNotFoundException.
            m_UnitAttrs = new Dictionary<UnitType, List<UAttrInfo>>()
            {
                { UnitType.Castle, new List<UAttrInfo>() },
                { UnitType.Guard, new List<UAttrInfo>() },
                { UnitType.Charger, new List<UAttrInfo>() },
                { UnitType.Army, new List<UAttrInfo>() },
                { UnitType.Armor, new List<UAttrInfo>() },
                { UnitType.Turret, new List<UAttrInfo>() },
            };

            dict.Foreach((key) =>
            {
                UnitShowAttrConfig config = dict[key];
                // A row with a null or empty UnitTypes array contributes nothing to any list.
                if (config.UnitTypes == null || config.UnitTypes.Length == 0)
                {
                    return;
                }

                UnitType type;
                foreach (var ut in config.UnitTypes)
                {
                    // Raw ints from the row are cast with no range check.
                    type = (UnitType)ut;
                    switch(type)
                    {
                        // Hero is not a key itself. One Hero entry adds two UAttrInfo objects, one
                        // each to Guard and Charger.
                        case UnitType.Hero:
                            m_UnitAttrs[UnitType.Guard].Add(UAttrInfo.Create(config.Attr, config.Sort));
                            m_UnitAttrs[UnitType.Charger].Add(UAttrInfo.Create(config.Attr, config.Sort));
                            break;
                        // Part likewise expands to three entries, one each for Army, Armor and
                        // Turret.
                        case UnitType.Part:
                            m_UnitAttrs[UnitType.Army].Add(UAttrInfo.Create(config.Attr, config.Sort));
                            m_UnitAttrs[UnitType.Armor].Add(UAttrInfo.Create(config.Attr, config.Sort));
                            m_UnitAttrs[UnitType.Turret].Add(UAttrInfo.Create(config.Attr, config.Sort));
                            break;
                        default:
                            m_UnitAttrs[type].Add(UAttrInfo.Create(config.Attr, config.Sort));
                            break;
                    }
                }
            });

            foreach (var unitAttrs in m_UnitAttrs)
            {
                // Sorting happens after all rows are added, so insertion order does not decide the
                // final order.
                unitAttrs.Value.SortQ(GetSortScore, true);
            }
		}

        private ulong GetSortScore(UAttrInfo data)
        {
            ulong score = 0;

            // Only data.Sort feeds the score. It is written through SetSortValueBits with
            // arguments 0 and 20, and every other part of the score stays 0.
            score.SetSortValueBits(0, 20, data.Sort);
            return score;
        }

        public List<UAttrInfo> GetUnitAttr(UnitType unitType)
        {
            List<UAttrInfo> result;
            // Returns the shared list itself. Hero and Part were folded into other types, so
            // asking for them returns null.
            if (m_UnitAttrs.TryGetValue(unitType, out result))
            {
                return result;
            }
            return null;
        }

        public override Type ConfigType { get { return typeof(UnitShowAttrConfig); } }

        public override string ConfigFile { get { return "UnitShowAttrConfig"; } }

        public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
    }

	/// <summary>
	/// One table row naming an attribute, its sort key and the int unit types it applies to. Fields
	/// are read on first property access.
	/// </summary>
	public class UnitShowAttrConfig : IConfig
	{
        protected UnitAttribute m_Attr;
        protected int m_Sort;
		protected int[] m_UnitTypes;

		public UnitAttribute Attr
		{
			get
			{
				Initialize();
				return m_Attr;
			}
            protected set
            {
                m_Attr = value;
            }
		}
        public int Sort
        {
            get
            {
                Initialize();
                return m_Sort;
            }
            protected set
            {
                m_Sort = value;
            }
        }
		public int[] UnitTypes
		{
			get
			{
				Initialize();
				return m_UnitTypes;
			}
            protected set
            {
                m_UnitTypes = value;
            }
		}

        public UnitShowAttrConfig()
        {
            m_HasBonus = false;
        }

		public override bool Initialize()
		{
			// Guarded by m_Initialized like other rows; the three columns are read through the
			// protected setters.
			if (m_Initialized)
			{
				return false;
			}

            Attr = QueryEnum<UnitAttribute>("Attr");
            Sort = QueryInt("Sort");
			UnitTypes = QueryIntArrayS("UnitTypes");

			return base.Initialize();

		}
	}
}
