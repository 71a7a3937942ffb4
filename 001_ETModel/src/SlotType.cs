namespace ETModel
{
	/// <summary>
	/// The kinds of resonance slot (ResonanceInfo's slot data and cool-downs): units and holy items.
	/// The numbers are guessed from the callers that pass them bare: SetSlotCool(1, ...) for a unit
	/// slot, GetSlotKey(2, ...) read back as a holy item id.
	/// </summary>
	public enum SlotType
	{
		Unit = 1,
		Holy = 2,
	}
}
