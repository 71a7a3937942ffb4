namespace ETHotfix
{
	/// <summary>
	/// The forces a unit belongs to.
	/// </summary>
	public enum UnitForce
	{
		Dimming = 1,
		SpiritRealm = 2,
		Common = 3,
	}
}
