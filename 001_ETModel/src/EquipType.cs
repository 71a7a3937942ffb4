namespace ETModel
{
    /// <summary>
    /// 装备类型: the four equipment slots of a unit (the body slot is also called armor, the feet
    /// slot jewelry, as the strengthening table names them), and the exclusive equipment material.
    /// A slot is the flag of its item's ChildType (1 &lt;&lt; ChildType), as the callers build and test it;
    /// Exclusive is compared with ChildType itself.
    /// </summary>
    public enum EquipType
    {
        None = 0,
        Weapon = 2,
        Helmet = 4,
        Clothes = 8,
        Shoes = 16,
        Exclusive = 5,

        Armor = Clothes,
        Jewelry = Shoes,
    }

    public static class EquipTypeHelper
    {
        /// <summary>
        /// Whether the slots share a flag, e.g. a mask of the slots asked for against one item's slot.
        /// </summary>
        public static bool Is(this EquipType self, EquipType flags)
        {
            return (self & flags) != 0;
        }
    }
}
