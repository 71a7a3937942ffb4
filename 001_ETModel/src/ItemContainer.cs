using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A role's bag items (ItemEns), each under its GUID; an item without a stack limit is kept once,
    /// under its class id's UID. Indexed by class id in ID2Entity.
    /// </summary>
    public class ItemContainer : ABindContainer<ItemContainer, ItemEns>
    {
        public override string DataKey => RedisConst.KEY_USER_ITEM;

        /// <summary>
        /// The stacks of each class id.
        /// </summary>
        public Dictionary<int, List<ItemEns>> ID2Entity { get; } = new Dictionary<int, List<ItemEns>>();

        public int Count { get; set; }

        public ItemContainer(DDomain domain, DData db) : base(domain, db)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return ItemEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Clears the class id index; Bind builds it again from the loaded items, and from then on
        /// every item that comes in or goes out goes through BindProxy (ItemContainerExtension.Bind,
        /// bound by RoleComponent.Load).
        /// </summary>
        protected override void OnBind()
        {
            this.ID2Entity.Clear();
            this.Count = 0;
        }

        public void Awake()
        {
            this.Bind();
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
