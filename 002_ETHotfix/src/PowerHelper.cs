/*
 * Computes team combat power by loading team data into battle-side team objects and reading
 * TotalPower. The actor overload reuses one cached BattleTeamData bound to BattleMgr.TempBattle.
 * GetTempTeam rebuilds that team whenever it has been disposed or the temp battle has changed,
 * while the DData overload builds and disposes its own team. The tower, castle and job-trial
 * methods instead create a full battle field, read the enemy team's power, then flag that battle
 * for exit in the LoseOver state.
 */
using ETModel;

namespace ETHotfix
{
	public class PowerHelper : SingleComponent<PowerHelper>
	{
		//临时计算战力
		private BattleTeamData m_TempTeam;

		#region Temp Data

		protected override void OnCreate()
		{
			base.OnCreate();
			// The team is created up front; GetTempTeam replaces it later if it goes stale.
			m_TempTeam = TeamData.Create<BattleTeamData>(this, BattleMgr.TempBattle, BattleCamp.Player);
		}

		protected override void OnDisposed()
		{
			DisposeTempTeam();
			base.OnDisposed();
		}

		public void ResetAccountState()
		{
			DisposeTempTeam();
		}

		private BattleTeamData GetTempTeam()
		{
			var battleField = BattleMgr.TempBattle;
			// The cached team is reused only while it is alive and still attached to the current
			// temp battle field; otherwise a new one is built.
			if (m_TempTeam != null && !m_TempTeam.IsDisposed && m_TempTeam.BattleField == battleField)
			{
				return m_TempTeam;
			}

			DisposeTempTeam();
			m_TempTeam = TeamData.Create<BattleTeamData>(this, battleField, BattleCamp.Player);
			return m_TempTeam;
		}

		private void DisposeTempTeam()
		{
			var team = m_TempTeam;
			// The field is cleared before disposing, so a later GetTempTeam always creates a new
			// team. Dispose is skipped when the team or its battle field is missing or already
			// disposed.
			m_TempTeam = null;
			if (team == null || team.IsDisposed || team.BattleField == null || team.BattleField.IsDisposed) return;
			team.Dispose();
		}

		#endregion
		public long CalculatePower(long actorId, DData robotInfo, int shape = 0)
		{
			// Writes TeamType 101 into the caller's robotInfo, so the object passed in is
			// modified.
			robotInfo.SetInt("TeamType", 101);
			var teamData = new DData("team", robotInfo, "ActorId", actorId, "Shape", shape);
			var teamInfo = GetTempTeam();
			// SetData and then Refresh must run before TotalPower is read; each call overwrites
			// the shared cached team.
			teamInfo.SetData(teamData);
			teamInfo.Refresh();
			return teamInfo.TotalPower;
		}

		public long CalculatePower(DData teamData, BattleCamp camp = BattleCamp.Player)
		{
			var teamInfo = TeamData.Create<BattleTeamData>(this, BattleMgr.TempBattle, camp);
			teamInfo.SetData(teamData);
			teamInfo.Refresh();
			var power = teamInfo.TotalPower;
			// The power is copied out before Dispose.
			teamInfo.Dispose();
			return power;
		}

		//临时创建战斗计算敌方战力
		public long CalculateTowerPower(DData teamData, int save)
		{
			var battleField = BattleMgr.Instance.CreateBattle<TowerBattleField>(0);
			BattleMgr.Instance.BattleProcess.CreateTeam(battleField, teamData, true);
			// The power is read before the battle is flagged ReadyExit and set to LoseOver.
			var power = battleField.EnemyTeam.TotalPower;
			battleField.BattleInfo.Other.SetBoolean("ReadyExit", true);
			battleField.SetBattleState(BattleState.LoseOver);
			string str = power.ToString();
			// Zeroes the last save digits: 1234567 with save 3 keeps "1234" and appends "000",
			// giving 1234000. If the string has save or fewer characters, the exact power is
			// returned.
			if (str.Length > save)
			{
				int saveLen = str.Length - save;
				string powerStr = string.Empty;
				for (int i = 0; i < str.Length; i++)
				{
					if (saveLen > 0)
					{
						powerStr += str[i].ToString();
						saveLen--;
					}
					else
					{
						powerStr += "0";
					}
				}

				// If parsing fails, the unrounded power is returned instead.
				if (long.TryParse(powerStr, out long powerResult))
				{
					return powerResult;
				}
			}

			return power;
		}


		//临时创建战斗计算幻境王城战力
		public long CalculateCastlePeak(DData teamData)
		{
			var battleField = BattleMgr.Instance.CreateBattle<CastlePeakBattleField>(0);
			BattleMgr.Instance.BattleProcess.CreateTeam(battleField, teamData, true);
			var power = battleField.EnemyTeam.TotalPower;
			battleField.BattleInfo.Other.SetBoolean("ReadyExit", true);
			battleField.SetBattleState(BattleState.LoseOver);
			return power;
		}

		//临时创建战斗计算职业试炼战力
		public long CalculateJobTrial(DData teamData)
		{
			var battleField = BattleMgr.Instance.CreateBattle<JobTrialBattleField>(0);
			BattleMgr.Instance.BattleProcess.CreateTeam(battleField, teamData, true);
			var power = battleField.EnemyTeam.TotalPower;
			battleField.BattleInfo.Other.SetBoolean("ReadyExit", true);
			battleField.SetBattleState(BattleState.LoseOver);
			return power;
		}
	}
}
