namespace ETHotfix
{
	/// <summary>
	/// The kinds of units on a battle field.
	/// </summary>
	public enum UnitType
	{
		Guard = 1,
		Charger = 2,
		Army = 3,
		Castle = 4,
		Hero = 5,
		Boss = 6,
		Turret = 7,
		Armor = 8,
		Reinforcements = 9,
		Amplifier = 10,
		Flag = 11,
		Pet = 12,
		MazePet = 13,
		Leader = 14,
		ChannelPart = 15,
		PassivePart = 16,
		ActivePart = 17,
		Monster = 18,
		Summon = 19,
		Part = 20,
		Single = 21,
		Soldier = 22,
		Guardian = 23,
	}
}
