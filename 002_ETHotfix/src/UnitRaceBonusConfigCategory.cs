/*
 * Loads race bonus rows into three maps keyed by hero count, one per Type, and turns a team's
 * per-race hero counts into the list of bonus rows that apply. GetSuitableId clamps counts to the
 * largest Need in a group and pools Demigod and Darkin under the Dimming key. It then assigns
 * SpiritRealm heroes either to that pool or to the strongest normal race before looking up rows.
 */
namespace ETHotfix
{
	using ETModel;
	using System;
	using System.Collections.Generic;

	[Config(ETModel.ConfigType.Client)]
	public class UnitRaceBonusConfigCategory: ACategory<UnitRaceBonusConfig>
	{
		public static UnitRaceBonusConfigCategory Instance;
		private Dictionary<int, UnitRaceBonusConfig> m_DicNormal;
		private Dictionary<int, UnitRaceBonusConfig> m_DicDemigodDarkin;
		private Dictionary<int, UnitRaceBonusConfig> m_DicFirst;
		private List<UnitRace> m_Races;
		/// <summary>
		/// Largest Need among Type 1 and Type 2 rows; larger counts are clamped to it, so a big
		/// race still finds the top row.
		/// </summary>
		private int m_NormalMaxNeed;
		private int m_GodDarkinMaxNeed;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_DicNormal = new Dictionary<int, UnitRaceBonusConfig>();
			m_DicDemigodDarkin = new Dictionary<int, UnitRaceBonusConfig>();
			m_DicFirst = new Dictionary<int, UnitRaceBonusConfig>();
			// Order matters here. SpiritRealm comes last, so it sees the counts already gathered
			// for the other races. Among normal races, the one listed earlier wins a tie for most
			// heroes. OtherWorld has no case in the switch, so its heroes add nothing.
			m_Races = new List<UnitRace>()
						  {
							  UnitRace.Human,
							  UnitRace.Machinery,
							  UnitRace.Demon,
							  UnitRace.Elf,
							  UnitRace.Demigod,
							  UnitRace.Darkin,
							  UnitRace.OtherWorld,
							  UnitRace.SpiritRealm,
						  };
			this.dict.Foreach((key, value) =>
			{
				// Rows of any Type other than 1, 2 or 3 are ignored, and Add throws if two rows of
				// one Type share a Need.
				switch (value.Type)
				{
					case 1:
					{
						m_DicNormal.Add(value.Need, value);
						if (m_NormalMaxNeed < value.Need)
						{
							m_NormalMaxNeed = value.Need;
						}
					}
					break;
					case 2:
					{
						m_DicDemigodDarkin.Add(value.Need, value);
						if (m_GodDarkinMaxNeed < value.Need)
						{
							m_GodDarkinMaxNeed = value.Need;
						}
					}
					break;
					case 3:
					{
						m_DicFirst.Add(value.Need, value);
					}
					break;
				}
			});
		}

		public Dictionary<int, UnitRaceBonusConfig> GetConfigFormType(RaceBonusType type)
		{
			switch (type)
			{
				case RaceBonusType.Normal:
				return m_DicNormal;
				case RaceBonusType.DemigodDarkin:
				return m_DicDemigodDarkin;
				case RaceBonusType.First:
				return m_DicFirst;
			}
			return null;
		}

		public List<UnitRaceBonusConfig> GetSuitableId(TeamData teamData)
		{
			return GetSuitableId(teamData.RaceDict);
		}

		public List<UnitRaceBonusConfig> GetSuitableId(Dictionary<int, int> races)
		{
			List<UnitRaceBonusConfig> allBonusConfig = new List<UnitRaceBonusConfig>();
			if (races != null)
			{
				Dictionary<UnitRace, int> bonusConfig = new Dictionary<UnitRace, int>();
				UnitRace maxRace = UnitRace.None;
				int maxHeroNum = 0;
				foreach (var race in m_Races)
				{
					// races is keyed by the integer value of UnitRace; a missing or non-positive
					// count skips the race.
					var heroNum = races.ContainsKey((int)race) ? races[(int)race] : 0;
					if (heroNum <= 0) continue;
					switch (race)
					{
						case UnitRace.Human:
						case UnitRace.Demon:
						case UnitRace.Elf:
						case UnitRace.Machinery:
							if (heroNum > m_NormalMaxNeed)
							{
								heroNum = m_NormalMaxNeed;
							}
							bonusConfig.Add(race, heroNum);
							if (heroNum > maxHeroNum)
							{
								maxRace = race;
								maxHeroNum = heroNum;
							}
							break;
						case UnitRace.Demigod:
						case UnitRace.Darkin:
							bonusConfig.AddValue(UnitRace.Dimming, heroNum);
							if (bonusConfig[UnitRace.Dimming] > m_GodDarkinMaxNeed)
							{
								bonusConfig[UnitRace.Dimming] = m_GodDarkinMaxNeed;
							}
							break;
						case UnitRace.SpiritRealm:
							// SpiritRealm joins the Dimming pool when that pool already has heroes
							// or when no race has been counted yet. Otherwise its count is added
							// to the normal race with the most heroes and clamped. Example: Human
							// 2, Elf 3 and SpiritRealm 1 give Elf 4 when the normal maximum Need
							// is at least 4, so the rows for Need 2 and Need 4 are returned.
							if (bonusConfig.ContainsKey(UnitRace.Dimming) && bonusConfig[UnitRace.Dimming] > 0 || bonusConfig.Count == 0)
							{
								bonusConfig.AddValue(UnitRace.Dimming, heroNum);
								if (bonusConfig[UnitRace.Dimming] > m_GodDarkinMaxNeed)
								{
									bonusConfig[UnitRace.Dimming] = m_GodDarkinMaxNeed;
								}
							}
							else
							{
								maxHeroNum = maxHeroNum + heroNum;
								if (maxHeroNum > m_NormalMaxNeed)
								{
									maxHeroNum = m_NormalMaxNeed;
								}
								bonusConfig[maxRace] = maxHeroNum;
							}
							break;
					}
				}
				// A pooled count with no row of exactly that Need contributes nothing.
				foreach (var race in bonusConfig)
				{
					var raceKey = race.Key;
					if (raceKey == UnitRace.Dimming)
					{
						if (this.m_DicDemigodDarkin.ContainsKey(race.Value))
						{
							allBonusConfig.Add(this.m_DicDemigodDarkin[race.Value]);
						}
					}
					else
					{
						if (this.m_DicNormal.ContainsKey(race.Value) && race.Key != UnitRace.OtherWorld)
						{
							allBonusConfig.Add(this.m_DicNormal[race.Value]);
						}
					}
				}
			}
			return allBonusConfig;
		}
		
		/// <summary>
		/// Sums Value1 and Value2 of the row that matches the clamped count, or returns 0 when no
		/// row matches. First rows are looked up without clamping.
		/// </summary>
		private int GetConfigAddtiton(RaceBonusType type, int heroNum)
		{
			switch (type)
			{
				case RaceBonusType.Normal:
					if (heroNum > this.m_NormalMaxNeed)
					{
						heroNum = this.m_NormalMaxNeed;
					}
					if (this.m_DicNormal.ContainsKey(heroNum))
					{
						return this.m_DicNormal[heroNum].Value1 + this.m_DicNormal[heroNum].Value2;
					}
					return 0;
				case RaceBonusType.DemigodDarkin:
					if (heroNum > this.m_GodDarkinMaxNeed)
					{
						heroNum = this.m_GodDarkinMaxNeed;
					}
					if (this.m_DicDemigodDarkin.ContainsKey(heroNum))
					{
						return this.m_DicDemigodDarkin[heroNum].Value1 + this.m_DicDemigodDarkin[heroNum].Value2;
					}
					return 0;
				case RaceBonusType.First:
					if (this.m_DicFirst.ContainsKey(heroNum))
					{
						return this.m_DicFirst[heroNum].Value1 + this.m_DicFirst[heroNum].Value2;
					}
					return 0;
			}
			return 0;
		}
		
		public Dictionary<UnitRace, int> GetTeamAddtitonDic(TeamData teamData)
		{
			// Each race's count comes from GetRaceNum, called with that race's numeric id and
			// false as the second argument.
			var dict = new Dictionary<UnitRace, int>();
			dict.Add(UnitRace.Demigod, teamData.GetRaceNum(1, false));
			dict.Add(UnitRace.Human, teamData.GetRaceNum(2, false));
			dict.Add(UnitRace.Machinery, teamData.GetRaceNum(6, false));
			dict.Add(UnitRace.Demon, teamData.GetRaceNum(3, false));
			dict.Add(UnitRace.Elf, teamData.GetRaceNum(4, false));
			dict.Add(UnitRace.Darkin, teamData.GetRaceNum(5, false));
			dict.Add(UnitRace.SpiritRealm, teamData.GetRaceNum(31, false));
			return dict;
		}

		public override Type ConfigType
		{
			get
			{
				return typeof(UnitRaceBonusConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Unit/UnitRaceBonusConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
