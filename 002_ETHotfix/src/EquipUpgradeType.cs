namespace ETHotfix
{
	/// <summary>
	/// What a hero's next level needs, as CMD_UNIT_LEVELUP reads the number: 0 a plain level, 1 a
	/// star step (breakthrough), 2 a quality up first, 4 nothing more (top level at top quality).
	/// </summary>
	public enum EquipUpgradeType
	{
		Ordinary = 0,
		Star = 1,
		Limit = 2,
		Imporve = 4,
	}
}
