using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A role's bag items (ItemEns), each under its GUID; an item without a stack limit is kept once,
    /// under its class id's UID. Indexed by class id in ID2Entity.
    /// </summary>
    public class ItemContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_ITEM;

        /// <summary>
        /// The stacks of each class id.
        /// </summary>
        public Dictionary<int, List<ItemEns>> ID2Entity { get; } = new Dictionary<int, List<ItemEns>>();

        public int Count { get; private set; }

        public ItemContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return ItemEns.Create(this, index, entityDB, isDirty);
        }

        protected override void OnAddEntity(DEntity entity, bool isRemove)
        {
            ItemEns item = (ItemEns)entity;
            if (!this.ID2Entity.TryGetValue(item.ClassId, out List<ItemEns> list))
            {
                list = new List<ItemEns>();
                this.ID2Entity[item.ClassId] = list;
            }

            if (isRemove)
            {
                list.Remove(item);
                if (list.Count == 0)
                {
                    this.ID2Entity.Remove(item.ClassId);
                }
                this.Count--;
            }
            else
            {
                list.Add(item);
                this.Count++;
            }
        }

        /// <summary>
        /// Builds the class id index again from the loaded items.
        /// </summary>
        public void Awake()
        {
            this.ID2Entity.Clear();
            this.Count = 0;
            foreach (DEntity entity in this.Values)
            {
                this.OnAddEntity(entity, false);
            }
        }

        public ItemEns Add(string index, DData db)
        {
            return (ItemEns)this.New(index, db);
        }

        public new ItemEns Remove(string index)
        {
            ItemEns item = this.Query<ItemEns>(index);
            return base.Remove(index) ? item : null;
        }

        public List<ItemEns> FindByClassId(int classId)
        {
            return this.ID2Entity.TryGetValue(classId, out List<ItemEns> list) ? list : null;
        }

        public ItemEns GetItem(long iid)
        {
            return this.Query<ItemEns>(RadixHelper.UID(iid));
        }

        public ItemEns GetItem(string index)
        {
            return this.Query<ItemEns>(index);
        }

        public int GetItemNum(int classId)
        {
            int num = 0;
            List<ItemEns> list = this.FindByClassId(classId);
            if (list != null)
            {
                foreach (ItemEns item in list)
                {
                    num += item.Amount;
                }
            }
            return num;
        }

        public int GetItemNumByIID(long iid)
        {
            return this.GetItem(iid)?.Amount ?? 0;
        }

        /// <summary>
        /// Takes amount from the stacks of classId; returns what they were short of.
        /// </summary>
        public int CostItem(int classId, int amount)
        {
            List<ItemEns> list = this.FindByClassId(classId);
            if (list != null)
            {
                foreach (ItemEns item in list)
                {
                    if (amount <= 0)
                    {
                        break;
                    }
                    int cost = System.Math.Min(item.Amount, amount);
                    item.Amount -= cost;
                    amount -= cost;
                }
            }
            return amount;
        }

        /// <summary>
        /// Removes every stack of classId; returns how many it held.
        /// </summary>
        public int DropItem(int classId)
        {
            List<ItemEns> list = this.FindByClassId(classId);
            if (list == null)
            {
                return 0;
            }
            int num = 0;
            foreach (ItemEns item in new List<ItemEns>(list))
            {
                num += item.Amount;
                this.Remove(item.Index);
            }
            return num;
        }
    }
}
