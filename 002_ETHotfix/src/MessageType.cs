namespace ETHotfix
{
    /// <summary>
    /// Message kinds: the extra messages of a unit or an equipment that changed (ExtraMessageType's),
    /// and the kind of a chat line sent to one role.
    /// </summary>
    public static class MessageType
    {
        public const int Message_UnitChange = ExtraMessageType.Unit;
        public const int Message_EquipUpdated = ExtraMessageType.Equip;
        // Guessed.
        public const int Private = 1;
    }
}
