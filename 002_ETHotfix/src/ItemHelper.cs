using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 道具助手: what the item configs tell about an item (its name...).
    /// </summary>
    public class ItemHelper : SingleComponent<ItemHelper>
    {
        public void Awake()
        {
            // Nothing to set up: the members called so far read ItemConfigCategory directly.
        }

        /// <summary>
        /// The item's name, or its id where no config row has it.
        /// </summary>
        public string GetItemName(int id)
        {
            ItemConfig config = ItemConfigCategory.Instance.Get(id);
            return config != null ? config.Name : id.ToString();
        }
    }
}
