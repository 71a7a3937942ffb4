/*
 * Lists the unit races by number. The order matters: the unit factory gives no attack, path or
 * move parts to any race numbered from Doctor up.
 */
namespace ETHotfix
{
	/// <summary>
	/// The races of units.
	/// </summary>
	public enum UnitRace
	{
		None = 0,
		Wall = 1,
		AbyssTotems = 2,
		Warcraft = 3,
		Item = 4,
		Spider = 5,
		OtherWorld = 6,
		SpiritRealm = 7,
		Human = 8,
		Demon = 9,
		Elf = 10,
		Machinery = 11,
		Demigod = 12,
		Darkin = 13,
		Animal = 14,
		Dimming = 15,
		Common = 16,
		Goblin = 17,
		Murloc = 18,
		FireScorpion = 19,
		Angel = 20,
		Undead = 21,
		/// <summary>
		/// Races from here on are the ones the factory treats as unable to attack, so a new race
		/// placed after Doctor loses those parts.
		/// </summary>
		Doctor = 22,
		BossF03 = 23,
		Prefab = 24,
		InLifetime = 25,
		Off = 26,
	}
}
