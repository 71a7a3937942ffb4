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

	public static class UnitTypeHelper
	{
		public static bool Is(this UnitType a, UnitType b)
		{
			return a == b;
		}

		/// <summary>
		/// Guards and chargers are the heroes.
		/// </summary>
		public static bool IsHero(this UnitType self)
		{
			return self == UnitType.Guard || self == UnitType.Charger;
		}

		/// <summary>
		/// The parts: armies, turrets and armors.
		/// </summary>
		public static bool IsPart(this UnitType self)
		{
			return self == UnitType.Army || self == UnitType.Turret || self == UnitType.Armor;
		}
	}
}
