using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Camp war city row (CampWarCityConfigCategory), and the map questions the area service asks
	/// of the rows: base cities, neighbours, guard limits, income and neutral robots. Columns are
	/// typed from their callers; a base city is a row of type CampWarCityType.Base whose FactionId
	/// names its owner.
	/// </summary>
	public class CampWarCityConfig : IConfig
	{
		/// <summary>How long a city counts as in battle after its last battle (guessed).</summary>
		public const int BATTLE_PROTECT_SECONDS = 60;

		protected int m_Type;
		protected int m_FactionId;
		protected int[] m_Neighbors;
		protected int m_GuardLimit;
		protected int m_HonorPerMinute;
		protected int m_NeutralRobotCount;
		protected long m_NeutralRobotDamage;

		public int Type
		{
			get { Initialize(); return m_Type; }
			protected set { m_Type = value; }
		}

		public int FactionId
		{
			get { Initialize(); return m_FactionId; }
			protected set { m_FactionId = value; }
		}

		public int[] Neighbors
		{
			get { Initialize(); return m_Neighbors; }
			protected set { m_Neighbors = value; }
		}

		public int GuardLimit
		{
			get { Initialize(); return m_GuardLimit; }
			protected set { m_GuardLimit = value; }
		}

		public int HonorPerMinute
		{
			get { Initialize(); return m_HonorPerMinute; }
			protected set { m_HonorPerMinute = value; }
		}

		public int NeutralRobotCount
		{
			get { Initialize(); return m_NeutralRobotCount; }
			protected set { m_NeutralRobotCount = value; }
		}

		public long NeutralRobotDamage
		{
			get { Initialize(); return m_NeutralRobotDamage; }
			protected set { m_NeutralRobotDamage = value; }
		}

		public override bool Initialize()
		{
			if (m_Initialized) { return false; }

			Type = QueryInt("Type");
			FactionId = QueryInt("FactionId");
			Neighbors = QueryIntArrayS("Neighbors");
			GuardLimit = QueryInt("GuardLimit");
			HonorPerMinute = QueryInt("HonorPerMinute");
			NeutralRobotCount = QueryInt("NeutralRobotCount");
			NeutralRobotDamage = QueryLong("NeutralRobotDamage");
			return base.Initialize();
		}

		private static CampWarCityConfig Find(int cityId)
		{
			return CampWarCityConfigCategory.Instance?.Get(cityId);
		}

		public static bool IsBaseCity(int cityId)
		{
			return Find(cityId)?.Type == CampWarCityType.Base;
		}

		/// <summary>
		/// The faction owning this base city; 0 for any other city.
		/// </summary>
		public static int GetBaseCityFactionId(int cityId)
		{
			var config = Find(cityId);
			return config != null && config.Type == CampWarCityType.Base ? config.FactionId : 0;
		}

		/// <summary>
		/// The faction's base city; 0 when the table holds none.
		/// </summary>
		public static int GetBaseCityId(int factionId)
		{
			if (factionId <= 0 || CampWarCityConfigCategory.Instance == null) return 0;
			foreach (var config in CampWarCityConfigCategory.Instance.Values)
			{
				if (config.Type == CampWarCityType.Base && config.FactionId == factionId) return config.Id;
			}
			return 0;
		}

		public static IEnumerable<int> GetCityIds()
		{
			return CampWarCityConfigCategory.Instance?.GetKeys() ?? Array.Empty<int>();
		}

		public static IReadOnlyList<int> GetNeighborIds(int cityId)
		{
			return Find(cityId)?.Neighbors ?? Array.Empty<int>();
		}

		/// <summary>
		/// Either row naming the other makes the two cities neighbours.
		/// </summary>
		public static bool IsNeighbor(int cityId, int otherCityId)
		{
			return Array.IndexOf(Find(cityId)?.Neighbors ?? Array.Empty<int>(), otherCityId) >= 0
				|| Array.IndexOf(Find(otherCityId)?.Neighbors ?? Array.Empty<int>(), cityId) >= 0;
		}

		public static int GetGuardLimit(int cityId)
		{
			return Find(cityId)?.GuardLimit ?? 0;
		}

		public static int GetHonorPerMinute(int cityId)
		{
			return Find(cityId)?.HonorPerMinute ?? 0;
		}

		public static int GetNeutralRobotCount(int cityId)
		{
			return Find(cityId)?.NeutralRobotCount ?? 0;
		}

		public static long GetNeutralRobotDamage(int cityId)
		{
			return Find(cityId)?.NeutralRobotDamage ?? 0L;
		}

		/// <summary>
		/// Whether the target is reached from the start city through neighbouring cities that the
		/// faction holds now (read through the resolver), the target itself included.
		/// </summary>
		public static bool CanReachFriendlyCity<T>(int startCityId, int targetCityId, int factionId, T context, Func<T, int, int> cityFactionResolver)
		{
			if (startCityId <= 0 || targetCityId <= 0) return false;
			if (startCityId == targetCityId) return true;
			var visited = new HashSet<int> { startCityId };
			var queue = new Queue<int>();
			queue.Enqueue(startCityId);
			while (queue.Count > 0)
			{
				int current = queue.Dequeue();
				foreach (int neighborId in GetNeighborIds(current))
				{
					if (!visited.Add(neighborId)) continue;
					if (cityFactionResolver(context, neighborId) != factionId) continue;
					if (neighborId == targetCityId) return true;
					queue.Enqueue(neighborId);
				}
			}
			return false;
		}
	}
}
