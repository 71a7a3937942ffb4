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
        /// On a review server an item not opened in ItemOpenConfig is hidden from the player (not
        /// given), as UnitConfigCategory hides units.
        /// </summary>
        public bool HideInReview(Player player, int classId)
        {
            return player != null && player.IsInReviewHide && !ItemOpenConfigCategory.Instance.IsEnable(classId, false);
        }

        /// <summary>
        /// The bag's room for items (CMD_ITEM_ALL_USE_BOX checks GetUsedSpace() against 500).
        /// </summary>
        public const int MAX_ITEM_LIMIT = 500;

        /// <summary>
        /// The piece (chip) item of a hero, throne, collection...: the item whose Compound is it
        /// (a chip's Compound is what it makes, UseChip); 0 for none.
        /// </summary>
        public static int GetPieceId(int classId)
        {
            foreach (ItemConfig config in ItemConfigCategory.Instance.GetAll())
            {
                if (config.ItemType.Is(ItemType.Pieces) && config.Compound == classId)
                    return config.Id;
            }
            return 0;
        }

        /// <summary>
        /// Why an item can't be dealt with (null when it can): "Data_Error" for an id no item row has.
        /// </summary>
        public static string CheckItem(int classId)
        {
            return ItemConfigCategory.Instance.Get(classId) == null ? "Data_Error" : null;
        }

        /// <summary>
        /// What a piece item makes (its Compound); 0 for an unknown id.
        /// </summary>
        public static int GetPieceItemId(int pieceId)
        {
            return ItemConfigCategory.Instance.Get(pieceId)?.Compound ?? 0;
        }

        /// <summary>
        /// The pieces one hero of a quality takes (CommonConfig.Card2Piece).
        /// </summary>
        public int GetUnitPieceNum(int quality)
        {
            int[] nums = CommonConfig.Card2Piece;
            return quality >= 0 && quality < nums.Length ? nums[quality] : 0;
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
