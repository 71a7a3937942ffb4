/*
 * Sets up an exercise PvP battle between player-style teams in chapter 81000. On entering the
 * battle, it logs the level and config id and adds the same two camp buffs to both sides. Player
 * units get special values from the exercise unit config, and enemy units get the extra data from
 * the level's detail entries, matched by unit id.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public class ExercisePvpBattleField : PlayerBattleField
	{
		public int ConfigId;
		public bool GoTeam;

		public override BattleType BattleType => BattleType.ExercisePvp;

		public override TeamType TeamType => (TeamType)105;

		protected override void OnAwake()
		{
			base.OnAwake();
		}

		protected override void OnEnterBattle()
		{
			base.OnEnterBattle();
			BattleTime = 180;
			FillLogDb.SetInt("level", BattleInfo.Level);
			FillLogDb.SetInt("cid", ConfigId);
			AddCampBuff(BattleCamp.Player, 0, false, 400);
			AddCampBuff(BattleCamp.Player, 0, false, 438);
			
			AddCampBuff(BattleCamp.Enemy, 0, false, 400);
			AddCampBuff(BattleCamp.Enemy, 0, false, 438);
			// Builds a map from unit id to detail Other data for the level. Missing details are
			// skipped, and for repeated unit ids the first entry wins.
			var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(81000, BattleInfo.Level);
			var levelDatas = new Dictionary<int, DData>();
			foreach (var detail in levelConfig.Detail)
			{
				var detailConfig = SingleComponent<LevelHelper>.Instance.GetDetail(81000, detail);
				if (detailConfig != null)
				{
					if (!levelDatas.ContainsKey(detailConfig.UnitID))
					{
						levelDatas.Add(detailConfig.UnitID, detailConfig.Other);
					}
				}
			}
			var campTeams = GetCampTeams(BattleCamp.Player);
			if (campTeams != null)
			{
				for (var i = 0; i < campTeams.Count; i++)
				{
					var teamData = campTeams[i];
					if (teamData != null)
					{
						var teamDataUnitDatas = teamData.GetUnitDatas();
						for (var j = 0; j < teamDataUnitDatas.Count; j++)
						{
							teamDataUnitDatas[j].SetSpecialValue(ExerciseUnitConfigCategory.Instance.GetSpecialData(ConfigId, teamDataUnitDatas[j].UnitId));
						}
					}
				}
			}
			
			// Enemy units whose unit id has no level detail entry keep their current special
			// values.
			campTeams = GetCampTeams(BattleCamp.Enemy);
			if (campTeams != null)
			{
				for (var i = 0; i < campTeams.Count; i++)
				{
					var teamData = campTeams[i];
					if (teamData != null)
					{
						var teamDataUnitDatas = teamData.GetUnitDatas();
						for (var j = 0; j < teamDataUnitDatas.Count; j++)
						{
							if (levelDatas.ContainsKey(teamDataUnitDatas[j].UnitId))
							{
								teamDataUnitDatas[j].SetSpecialValue(levelDatas[teamDataUnitDatas[j].UnitId]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The chapter is fixed at 81000 here, matching the level lookup in OnEnterBattle.
		/// </summary>
		public override void FillData(DData data)
		{
			BattleInfo.Chapter = 81000;
			BattleInfo.Level = data.QueryInt("level");
			ConfigId = data.QueryInt("cid");
		}
	}
}
