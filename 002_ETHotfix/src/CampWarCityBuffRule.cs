using System;

namespace ETHotfix
{
	public static class CampWarCityBuffRule
	{
		/// <summary>
		/// A city is surrounded when it has neighbours and each of them is held (faction above 0)
		/// by a faction other than the city's own; a neighbour the cities don't hold counts as
		/// not held. Guessed from the name and the surrounded buff.
		/// </summary>
		public static bool IsSurrounded<T>(int cityId, int factionId, T cities, Func<T, int, int?> getCityFactionId)
		{
			var neighborIds = CampWarCityConfig.GetNeighborIds(cityId);
			if (neighborIds.Count == 0) return false;
			foreach (int neighborId in neighborIds)
			{
				int neighborFaction = getCityFactionId(cities, neighborId) ?? 0;
				if (neighborFaction <= 0 || neighborFaction == factionId) return false;
			}
			return true;
		}
	}
}
