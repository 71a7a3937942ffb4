/*
 * Wraps one unit's DData record as an IRoleEntity and exposes its stored fields as typed
 * properties keyed by short strings. Most properties read through the base getters with a fallback
 * default and write through the matching setters. Quality and Awaken instead defer to the linked
 * unit when Link is positive, looking it up in the domain's unit container. Refresh runs the
 * static Before and After hooks around the base refresh. The part-ex fields are written through
 * PartExResultData helpers and can be exported as a new DData holding "ba" and "ra" entries.
 */
using System;

namespace ETModel
{
    public class UnitEns : IRoleEntity
    {
        /// <summary>
        /// Lower bound for Quality: a stored "Q" below this value is read back as this value.
        /// </summary>
        public int ConfigQuality = 0;

        /// <summary>
        /// Static hooks shared by every UnitEns; each receives the unit, the incoming data and the
        /// incremental flag, and a null hook is skipped.
        /// </summary>
        public static Action<UnitEns, DData, bool> BeforeRefreshProxy;
        public static Action<UnitEns, DData, bool> AfterRefreshProxy;

        /// <summary>
        /// Matches the default that PartExSchemaVersion returns when its key is absent.
        /// </summary>
        public const int PartExCurrentSchemaVersion = 1;
        public const string PartExSchemaVersionKey = "pxv";
        public const string PartExRevisionKey = "pxr";
        public const string PartExQualityKey = "pxq";
        public const string PartExBaseAttrsKey = "pxba";
        public const string PartExRefineAttrsKey = "pxra";
        public const string PartExScoreKey = "pxs";
        public const string PartExSourceResultIdKey = "pxsr";

        public static UnitEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new UnitEns(container, index, db, isDirty);
        }

        /// <summary>
        /// Derived from Index in OnCreated; its setter is protected.
        /// </summary>
        public long IID { get; protected set; }
        public int UnitId { get; protected set; }

        /// <summary>
        /// 等级阶段
        /// </summary>
        public int LevelStep
        {
            get { return GetInt("step", 0); }
            set { SetInt("step", value); }
        }

        /// <summary>
        /// 当前经验
        /// </summary>
        public long Exp
        {
            get { return GetLong("exp", 0L); }
            set { SetLong("exp", value); }
        }

        /// <summary>
        /// 突破阶段
        /// </summary>
        public int Advance
        {
            get { return GetInt("ad", 0); }
            set { SetInt("ad", value); }
        }

        /// <summary>
        /// 唤神(卡组的Link指向伙伴，伙伴的Link指向卡牌
        /// </summary>
        public long Link
        {
            // 0 means no link. Any positive value makes Quality and Awaken come from the linked
            // unit when that unit can be found.
            get { return GetLong("p3", 0L); }
            set { SetLong("p3", value); }
        }

        /// <summary>
        /// 被唤成(伙伴专用，这个字段没有被卡组专用)
        /// </summary>
        public long Linked
        {
            get { return GetLong("p4", 0L); }
            set { SetLong("p4", value); }
        }

        /// <summary>
        /// 异界备战 卡牌和伙伴的区分
        /// </summary>
        public long SpiritRealmLink
        {
            get { return GetLong("p6", 0L); }
            set { SetLong("p6", value); }
        }

        /// <summary>
        /// 异界备战 被上阵
        /// </summary>
        public long SpiritRealmLinked
        {
            get { return GetLong("p7", 0L); }
            set { SetLong("p7", value); }
        }
        
        /// <summary>
        /// 锁定状态
        /// </summary>
        public bool Lock
        {
            get { return GetBoolean("p1", false); }
            set { SetBoolean("p1", value); }
        }

        /// <summary>
        /// 入队状态
        /// </summary>
        public bool IsLock
        {
            get { return GetBoolean("p2", false); }
            set { SetBoolean("p2", value); }
        }

        /// <summary>
        /// 装备位置
        /// </summary>
        public int Type
        {
            get { return GetInt("t", 0); }
            set { SetInt("t", value); }
        }

        /// <summary>
        /// 等级
        /// </summary>
        public int Level
        {
            // Unlike the other counters here, Level defaults to 1 when absent.
            get { return GetInt("lv", 1); }
            set { SetInt("lv", value); }
        }

        /// <summary>
        /// 品质
        /// </summary>
        public int Quality
        {
            get
            {
                // Example: with stored Q 2 and ConfigQuality 3 the result is 3. When Link is
                // positive and the linked unit is found, that unit's own Quality replaces the
                // value entirely, including its own floor and link.
                var quality = GetInt("Q", 0);
                if (quality < ConfigQuality)
                {
                    quality = ConfigQuality;
                }

                if (Link > 0)
                {
                    // If Domain is null or the linked unit is missing, the floored local value is
                    // kept.
                    quality = Domain?.UnitContainer.GetUnit(Link)?.Quality ?? quality;
                }

                return quality;
            }
            // The setter stores the raw value, so reading it back can still give the floor or the
            // linked unit's quality.
            set { SetInt("Q", value); }
        }

        #region Equip

        /// <summary>
        /// 武器
        /// </summary>
        public long Weapon
        {
            get { return GetLong("we", 0L); }
            set { SetLong("we", value); }
        }

        /// <summary>
        /// 衣服
        /// </summary>
        public long Clothes
        {
            get { return GetLong("ce", 0L); }
            set { SetLong("ce", value); }
        }

        /// <summary>
        /// 鞋子
        /// </summary>
        public long Shoes
        {
            get { return GetLong("se", 0L); }
            set { SetLong("se", value); }
        }

        /// <summary>
        /// 首饰
        /// </summary>
        public long Helmet
        {
            get { return GetLong("he", 0L); }
            set { SetLong("he", value); }
        }

        /// <summary>
        /// 神徽
        /// </summary>
        public long EmblemSlot1
        {
            get { return GetLong("es1", 0L); }
            set { SetLong("es1", value); }
        }

        public long EmblemSlot2
        {
            get { return GetLong("es2", 0L); }
            set { SetLong("es2", value); }
        }

        public long EmblemSlot3
        {
            get { return GetLong("es3", 0L); }
            set { SetLong("es3", value); }
        }

        public long EmblemSlot4
        {
            get { return GetLong("es4", 0L); }
            set { SetLong("es4", value); }
        }

        #endregion Equip

        // ------------------------- 卡牌相关

        /// <summary>
        /// 卡牌额外属性
        /// </summary>
        public int Num
        {
            get { return GetInt("num", 0); }
            set { SetInt("num", value); }
        }

        /// <summary>
        /// 卡牌装备数据
        /// </summary>
        public DData Equips
        {
            get { return GetData("eqs"); }
            set { SetData("eqs", value); }
        }

        /// <summary>
        /// 战斗力
        /// </summary>
        public long Power
        {
            get { return GetLong("p", 0L); }
            set { SetLong("p", value); }
        }

        public int Awaken
        {
            get
            {
                // Same rule as Quality, but without the ConfigQuality floor: a found linked unit's
                // Awaken overrides the stored "a".
                var a = GetInt("a", 0);
                if (Link > 0)
                {
                    a = Domain?.UnitContainer.GetUnit(Link)?.Awaken ?? a;
                }

                return a;
            }
            set { SetInt("a", value); }
        }

        /// <summary>
        /// 录像回滚
        /// </summary>
        public int RollbackRecord
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }

        public UnitEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) { }
        
        protected override void OnCreated()
        {
            // IID and UnitId are cached once from the index and the record at creation time.
            IID = RadixHelper.UID(Index);
            UnitId = GetInt("UnitId", 0);
        }

        public override void Refresh(DData db, bool incremental = false)
        {
            // A null db is ignored entirely, and neither hook runs.
            if (db == null)
            {
                return;
            }

            // Hooks bracket the base refresh, so BeforeRefreshProxy sees the old field values and
            // AfterRefreshProxy sees the new ones.
            BeforeRefreshProxy?.Invoke(this, db, incremental);
            base.Refresh(db, incremental);
            AfterRefreshProxy?.Invoke(this, db, incremental);
        }

        /// <summary>
        /// 直接设置
        /// </summary>
        public void SetLevel(int lv)
        {
            Level = lv;
        }

        public int PartExSchemaVersion
        {
            // Reads as 1 when the key is missing, equal to PartExCurrentSchemaVersion.
            get { return GetInt(PartExSchemaVersionKey, 1); }
            set { SetInt(PartExSchemaVersionKey, value); }
        }

        public int PartExRevision
        {
            get { return GetInt(PartExRevisionKey, 0); }
            set { SetInt(PartExRevisionKey, value); }
        }

        public int PartExQuality
        {
            get { return GetInt(PartExQualityKey, 0); }
            set { SetInt(PartExQualityKey, value); }
        }

        public DData PartExBaseAttrs
        {
            get { return GetData(PartExBaseAttrsKey); }
            // The value is passed through CloneBaseAttrs before it is stored.
            set { SetData(PartExBaseAttrsKey, PartExResultData.CloneBaseAttrs(value)); }
        }

        public DData[] PartExRefineAttrs
        {
            get { return GetArray<DData>(PartExRefineAttrsKey); }
            // The array is passed through CloneRefineAttrs before it is stored.
            set { Set(PartExRefineAttrsKey, PartExResultData.CloneRefineAttrs(value)); }
        }

        public int PartExScore
        {
            get { return GetInt(PartExScoreKey, 0); }
            set { SetInt(PartExScoreKey, value); }
        }

        public long PartExSourceResultId
        {
            get { return GetLong(PartExSourceResultIdKey, 0L); }
            set { SetLong(PartExSourceResultIdKey, value); }
        }

        public DData ExportPartExAdditionData()
        {
            var result = new DData();
            // Missing base attrs become an empty DData, so "ba" is always present in the export.
            result.SetData("ba", PartExResultData.Clone(PartExBaseAttrs) ?? new DData());

            var refineAttrs = PartExRefineAttrs;
            // A null refine array gives a zero-length "ra" array; otherwise each entry is cloned
            // one by one.
            var cloned = new DData[refineAttrs?.Length ?? 0];
            for (var i = 0; i < cloned.Length; i++)
            {
                cloned[i] = PartExResultData.Clone(refineAttrs[i]);
            }
            result.Set("ra", cloned);
            return result;
        }
    }
}
