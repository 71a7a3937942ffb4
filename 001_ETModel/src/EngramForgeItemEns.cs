namespace ETModel
{
    /// <summary>
    /// 机甲锻造芯片: one engram forge item of a role, under its IID (the data's "ClassId", "lv",
    /// "st", "ak" and "attrs" as EngramForgeInfoExtension.AddEngramForge makes them). The keys of
    /// BaseItemData and ConsumeList are guessed.
    /// </summary>
    public class EngramForgeItemEns : ItemEns
    {
        public new static EngramForgeItemEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new EngramForgeItemEns(container, index, db, isDirty);
        }

        public EngramForgeItemEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        public int Star
        {
            get { return GetInt("st", 0); }
            set { SetInt("st", value); }
        }

        public int Awake
        {
            get { return GetInt("ak", 0); }
            set { SetInt("ak", value); }
        }

        /// <summary>
        /// The item's entries (attribute key and level by slot).
        /// </summary>
        public DData Attrs
        {
            get { return GetData("attrs"); }
            set { SetData("attrs", value); }
        }

        /// <summary>
        /// The entries rolled by a rebuild, waiting to be applied ("rb").
        /// </summary>
        public DData RebuildAttrs
        {
            get { return GetData("rb"); }
            set { SetData("rb", value); }
        }

        /// <summary>
        /// The item as it was made (level 1, star 1, awake 0), given back when it is decomposed.
        /// </summary>
        public DData BaseItemData
        {
            get { return GetData("base"); }
            set { SetData("base", value); }
        }

        /// <summary>
        /// The items consumed to star it up, given back when it is decomposed.
        /// </summary>
        public DData[] ConsumeList
        {
            get { return GetDataArray("cl"); }
            set { Set("cl", value); }
        }
    }
}
