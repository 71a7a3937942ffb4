namespace ETHotfix
{
    /// <summary>
    /// What the equipment gives and records: the items (ItemConstId's) and the strengthening count's record.
    /// </summary>
    public static class PlayerBehavior
    {
        public const int Gold = ItemConstId.Gold;
        public const int Bonus_RoleExp = ItemConstId.Exp;
        // Guessed: a record type no file of the first commit uses.
        public const int StrengthEquipCount = 1811;
    }
}
