namespace ETHotfix
{
    /// <summary>
    /// Team slots (Role.IsSlotUnlock) that open panels.
    /// </summary>
    public static class PanelId
    {
        // The slot whose unlock Role.AddRandomItem also passes to ItemConfigCategory.GetRandomItems.
        public const int SlotPanel_Dice = UnlockCondition.UnlockQimingSlot;
    }
}
