namespace ETHotfix
{
	/// <summary>
	/// How a unit slot unlocks (UnitSlotConfig.SlotUnlockValue is the unlock kind or the level).
	/// The numbers are guessed.
	/// </summary>
	public enum SlotUnlockType
	{
		Unlock = 1,
		Level = 2,
		Front = 3,
	}
}
