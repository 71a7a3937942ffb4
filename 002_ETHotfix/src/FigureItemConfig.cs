/*
 * Describes one figure item row and the helpers that apply it to a player or legion. AppendAttrs
 * adds its up to two named attribute values into a Fix64 attribute dictionary. GetLinkUnitId
 * resolves UnitId through UnitDressConfigCategory to the unit it links to. IsUnlock checks the
 * row's FigureUnlock rule. GetTimeLimitValue turns the time-limit columns into a long, either read
 * directly or taken from an activity's reset time. All columns are read lazily by Initialize on
 * first property access.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// FigureItemConfig is Config
    /// </summary>
    public partial class FigureItemConfig : ETModel.IConfig
    {
        /// <summary>
        /// An attribute whose name is null is skipped. The float value is cast to Fix64 before it
        /// is handed to AddValue on the caller's dictionary.
        /// </summary>
        public void AppendAttrs(Dictionary<string, Fix64> attrs)
        {
            if (Attr1 != null)
                attrs.AddValue(Attr1, (Fix64)AttrValue1);
            if (Attr2 != null)
                attrs.AddValue(Attr2, (Fix64)AttrValue2);
        }

        /// <summary>
        /// Fixed item ids. FigureItemConfigCategory uses InitIcon in place of a class id of 0.
        /// </summary>
        public const int InitIcon = 30001;
        public const int InitImage = 80001;
        public const int InitHead = 36001;
        public const int VipHead = 36048;
        public const int InitChat = 37001;
        public const int VipChat = 37006;
        public const int InitLegion = 38001;
        public const int InitAppellation = 60001;

        protected string m_Name;
        protected ETModel.ItemType m_ItemType;
        protected int m_ChildType;
        protected int m_UnitId;
        protected int m_Icon;
        protected string m_TColor;
        protected string m_BColor;
        protected string m_SColor;
        protected int m_UnlockType;
        protected int m_UnlockValue;
        protected int m_Quality;
        protected int m_TimeLimitType;
        protected int m_TimeLimit;
        protected string m_Attr1;
        protected float m_AttrValue1;
        protected string m_Attr2;
        protected float m_AttrValue2;
        protected bool m_Disable;
        protected int m_Sort;
        protected bool m_IsEffect;
        protected bool m_IsOld;
        protected bool m_CantFlip;

        /// <summary>
        /// Returns 0 when the row has no unit. If a dress config exists for UnitId, its UnitID is
        /// returned; otherwise UnitId itself is. Example: UnitId 5 whose dress config has UnitID 2
        /// gives 2, and with no dress config it gives 5.
        /// </summary>
        public int GetLinkUnitId()
        {
            if (UnitId <= 0)
                return 0;
            UnitDressConfig config = UnitDressConfigCategory.Instance.Get(UnitId);
            return config?.UnitID ?? UnitId;
        }

        /// <summary>
        /// True only for rows with no unlock rule. The overload below, by contrast, returns true
        /// for None and for any code it does not recognize.
        /// </summary>
        public bool IsUnlock()
        {
            return UnlockType == FigureUnlock.None;
        }

        /// <summary>
        /// Needs a non-null legion when UnlockType is LegionLevel or LegionBonus; for any other
        /// code the legion is never touched.
        /// </summary>
        public bool IsUnlock(ETModel.Legion legion)
        {
            switch (UnlockType)
            {
                case FigureUnlock.LegionLevel:
                    // Example with UnlockValue 3: a legion at level 3 passes, and one at level 2
                    // does not.
                    return legion.Level >= UnlockValue;
                case FigureUnlock.LegionBonus:
                    // Passes this item's own Id to the legion check.
                    return legion.CheckBonusIcon(Id);
            }
            return true;
        }

        // 依赖的限时数据
        public long GetTimeLimitValue(ETModel.Player player)
        {
            // Type 1 returns TimeLimit itself, widened to long. Type 2 treats TimeLimit as an
            // activity id and returns that activity's reset time, or 0 if the player has no such
            // activity. Any other type returns 0.
            switch (TimeLimitType)
            {
                case 1:
                    return TimeLimit;
                case 2:
                    var activity = player.Role.GetActivity(TimeLimit);
                    if (activity != null)
                        return activity.GetResetTime();
                    break;
            }
            return 0;
        }

        /// <summary>
        /// True for any nonzero type, including codes that GetTimeLimitValue maps to 0.
        /// </summary>
        public bool IsTimeLimit()
        {
            return TimeLimitType != 0;
        }

        /// <summary>
        /// Every getter below calls Initialize before returning its field. The protected setters
        /// are used by Initialize.
        /// </summary>
        public string Name
        {
            get
            {
                this.Initialize();
                return this.m_Name;
            }
            protected set { this.m_Name = value; }
        }
        public ETModel.ItemType ItemType
        {
            get
            {
                this.Initialize();
                return this.m_ItemType;
            }
            protected set { this.m_ItemType = value; }
        }
        public int ChildType
        {
            get
            {
                this.Initialize();
                return this.m_ChildType;
            }
            protected set { this.m_ChildType = value; }
        }
        public int UnitId
        {
            get
            {
                this.Initialize();
                return this.m_UnitId;
            }
            protected set { this.m_UnitId = value; }
        }
        public int Icon
        {
            get
            {
                this.Initialize();
                return this.m_Icon;
            }
            protected set { this.m_Icon = value; }
        }
        public string TColor
        {
            get
            {
                this.Initialize();
                return this.m_TColor;
            }
            protected set { this.m_TColor = value; }
        }
        public string BColor
        {
            get
            {
                this.Initialize();
                return this.m_BColor;
            }
            protected set { this.m_BColor = value; }
        }
        public string SColor
        {
            get
            {
                this.Initialize();
                return this.m_SColor;
            }
            protected set { this.m_SColor = value; }
        }
        public int UnlockType
        {
            get
            {
                this.Initialize();
                return this.m_UnlockType;
            }
            protected set { this.m_UnlockType = value; }
        }
        public int UnlockValue
        {
            get
            {
                this.Initialize();
                return this.m_UnlockValue;
            }
            protected set { this.m_UnlockValue = value; }
        }
        public int Quality
        {
            get
            {
                this.Initialize();
                return this.m_Quality;
            }
            protected set { this.m_Quality = value; }
        }
        public int TimeLimitType
        {
            get
            {
                this.Initialize();
                return this.m_TimeLimitType;
            }
            protected set { this.m_TimeLimitType = value; }
        }
        public int TimeLimit
        {
            get
            {
                this.Initialize();
                return this.m_TimeLimit;
            }
            protected set { this.m_TimeLimit = value; }
        }
        public string Attr1
        {
            get
            {
                this.Initialize();
                return this.m_Attr1;
            }
            protected set { this.m_Attr1 = value; }
        }
        public float AttrValue1
        {
            get
            {
                this.Initialize();
                return this.m_AttrValue1;
            }
            protected set { this.m_AttrValue1 = value; }
        }
        public string Attr2
        {
            get
            {
                this.Initialize();
                return this.m_Attr2;
            }
            protected set { this.m_Attr2 = value; }
        }
        public float AttrValue2
        {
            get
            {
                this.Initialize();
                return this.m_AttrValue2;
            }
            protected set { this.m_AttrValue2 = value; }
        }
        public bool Disable
        {
            get
            {
                this.Initialize();
                return this.m_Disable;
            }
            protected set { this.m_Disable = value; }
        }
        public int Sort
        {
            get
            {
                this.Initialize();
                return this.m_Sort;
            }
            protected set { this.m_Sort = value; }
        }
        public bool IsEffect
        {
            get
            {
                this.Initialize();
                return this.m_IsEffect;
            }
            protected set { this.m_IsEffect = value; }
        }
        public bool IsOld
        {
            get
            {
                this.Initialize();
                return this.m_IsOld;
            }
            protected set { this.m_IsOld = value; }
        }
        public bool CantFlip
        {
            get
            {
                this.Initialize();
                return this.m_CantFlip;
            }
            protected set { this.m_CantFlip = value; }
        }


        /// <summary>
        /// Marks this row as carrying no bonus data.
        /// </summary>
        public FigureItemConfig()
        {
            m_HasBonus = false;
        }
        public override bool Initialize()
        {
            // Once initialized, the row is not read again and false is returned.
            if (m_Initialized)
                return false;

            // Each string is the row's column name. The fields are filled through setters so that
            // no getter re-enters Initialize before the flag is set.
            Name = this.QueryString("Name");
            // The ItemType column is parsed into the ETModel.ItemType enum.
            ItemType = this.QueryEnum<ETModel.ItemType>("ItemType");
            ChildType = this.QueryInt("ChildType");
            UnitId = this.QueryInt("UnitId");
            Icon = this.QueryInt("Icon");
            TColor = this.QueryString("TColor");
            BColor = this.QueryString("BColor");
            SColor = this.QueryString("SColor");
            UnlockType = this.QueryInt("UnlockType");
            UnlockValue = this.QueryInt("UnlockValue");
            Quality = this.QueryInt("Quality");
            TimeLimitType = this.QueryInt("TimeLimitType");
            TimeLimit = this.QueryInt("TimeLimit");
            Attr1 = this.QueryString("Attr1");
            // The attribute values are read as floats and cast to Fix64 only later, in
            // AppendAttrs.
            AttrValue1 = this.QueryFloat("AttrValue1");
            Attr2 = this.QueryString("Attr2");
            AttrValue2 = this.QueryFloat("AttrValue2");
            Disable = this.QueryBoolean("Disable");
            Sort = this.QueryInt("Sort");
            IsEffect = this.QueryBoolean("IsEffect");
            IsOld = this.QueryBoolean("IsOld");
            CantFlip = this.QueryBoolean("CantFlip");
            return base.Initialize();
        }
    }
}
