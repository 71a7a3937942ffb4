using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class ItemContainerExtension
    {
        /// <summary>
        /// Keeps the class id index of the bag (ID2Entity, Count) as an item comes in or goes out.
        /// </summary>
        public static void Bind(ItemContainer self, ItemEns item, bool add)
        {
            if (!self.ID2Entity.TryGetValue(item.ClassId, out List<ItemEns> list))
            {
                list = new List<ItemEns>();
                self.ID2Entity[item.ClassId] = list;
            }

            if (!add)
            {
                list.Remove(item);
                if (list.Count == 0)
                {
                    self.ID2Entity.Remove(item.ClassId);
                }
                self.Count--;
            }
            else
            {
                list.Add(item);
                self.Count++;
            }
        }
    }
}
