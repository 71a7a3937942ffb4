/*
 * Builds forward and reverse maps from the restraint rows, skipping rows whose Restrain is None,
 * and answers which race a given race restrains or is restrained by.
 */
namespace ETHotfix
{
	using System.Collections.Generic;
	using System;
	using ETModel;
	using Property = System.Collections.Generic.Dictionary<string, string>;

	[Config(ETModel.ConfigType.Client)]
	public class UnitRestrainConfigCategory: ACategory<UnitRestrainConfig>
	{
		protected Dictionary<UnitRace, UnitRace> m_Restrain;
		protected Dictionary<UnitRace, UnitRace> m_Restrained;

		public static UnitRestrainConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Restrain = new Dictionary<UnitRace, UnitRace>();
			m_Restrained = new Dictionary<UnitRace, UnitRace>();
			// Add throws on a repeated key, so each race may restrain only one race and be
			// restrained by only one.
			foreach (var cfg in dict.Values)
			{
				if (cfg.Restrain != UnitRace.None)
				{
					m_Restrain.Add(cfg.Race, cfg.Restrain);
					m_Restrained.Add(cfg.Restrain, cfg.Race);
				}
			}
		}

		/// <summary>
		/// Both lookups return None when the race has no entry, and IsRestrain returns false in
		/// that case.
		/// </summary>
		public UnitRace GetRestrain(UnitRace race)
		{
			if (m_Restrain.TryGetValue(race, out var outRace))
			{
				return outRace;
			}
			return UnitRace.None;
		}

		public UnitRace GetRestrained(UnitRace race)
		{
			if (m_Restrained.TryGetValue(race, out var outRace))
			{
				return outRace;
			}
			return UnitRace.None;
		}

		public bool IsRestrain(UnitRace race, UnitRace target)
		{
			if (!m_Restrain.TryGetValue(race, out var outRace))
			{
				return false;
			}
			return outRace == target;
		}

		public override Type ConfigType
		{
			get
			{
				return typeof(UnitRestrainConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Unit/UnitRestrainConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
