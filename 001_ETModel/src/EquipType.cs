namespace ETModel
{
    /// <summary>
    /// 装备类型: the four equipment slots of a unit (the body slot is also called armor, the feet
    /// slot jewelry, as the strengthening table names them), and the exclusive equipment material.
    /// </summary>
    public enum EquipType
    {
        None = 0,
        Weapon = 1,
        Helmet = 2,
        Clothes = 3,
        Shoes = 4,
        Exclusive = 5,

        Armor = Clothes,
        Jewelry = Shoes,
    }
}
