/*
 * Decides whether a unit may be placed into a team slot and reports the first rule it breaks as an
 * error key. Validate runs its checks in a fixed order and stops at the first failure, which Fail
 * records on the result. When the unit already occupies a slot, the result carries OldSlot and
 * OldTeamNo and returns early as a move. An optional context can replace the slot lookup and skip
 * the guard requirement.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static class TeamUnitUpRuleService
	{
		public static bool CanUseInPreset(UnitEns unit)
		{
			return GetPresetEligibilityConflict(unit) == TeamPresetConflictCode.None;
		}

		/// <summary>
		/// Checks run in this order, so a unit that is both spirit-realm linked and unable to take
		/// on reports SPIRIT_REALM_TAKEON.
		/// </summary>
		public static TeamPresetConflictCode GetPresetEligibilityConflict(UnitEns unit)
		{
			if (unit == null)
			{
				return TeamPresetConflictCode.NO_UNIT;
			}

			if (unit.SpiritRealmLinked > 0)
			{
				return TeamPresetConflictCode.SPIRIT_REALM_TAKEON;
			}

			if (unit.ShowHelp())
			{
				return TeamPresetConflictCode.SUPPORT_CHARACTER;
			}

			if (!unit.CanTakeOn())
			{
				return TeamPresetConflictCode.CANNOT_TAKEON;
			}

			return TeamPresetConflictCode.None;
		}

		public static TeamUnitUpRuleResult Validate(Player player, TeamEns realTeam, TeamEns team, UnitEns unit,
			int slot, TeamUnitUpRuleContext context = null)
		{
			// An Error left unset means success; Fail returns this same object, so OldSlot and
			// OldTeamNo may be filled on failures too.
			TeamUnitUpRuleResult result = new TeamUnitUpRuleResult();
			if (realTeam == null || team == null)
			{
				return Fail(result, "Data_Error");
			}

			if (realTeam.Lock)
			{
				return Fail(result, "Team_Lock");
			}

			if (unit == null)
			{
				return Fail(result, "Unit_NoFound");
			}

			UnitSlotConfig slotConfig = UnitSlotConfigCategory.Instance.Get(slot);
			if (slotConfig == null)
			{
				return Fail(result, "Data_Error");
			}

			string error = realTeam.No.CheckTeamRule(slot, unit, team);
			if (error != null)
			{
				return Fail(result, error);
			}

			error = player.MazeInfo.CheckTeamRule(realTeam.No, slot, unit, team);
			if (error != null)
			{
				return Fail(result, error);
			}

			if (!player.IsSlotUnlock(slot))
			{
				return Fail(result, "Unit_Slot_Lock");
			}

			if (!slotConfig.UnitType.Is(unit.Config().UnitType))
			{
				// A hero may still go into a Reinforcements slot even when the slot type doesn't
				// match its own.
				if (!unit.IsHero() || slotConfig.UnitType != UnitType.Reinforcements)
				{
					return Fail(result, "Data_Error");
				}
			}

			error = ValidateUnitEligibility(unit, team);
			if (error != null)
			{
				return Fail(result, error);
			}

			// With at most one guard, a guard going into a Reinforcements slot fails when that
			// slot is empty or holds the leader; final-formation replay skips this.
			if (context?.IsFinalFormationReplay != true && slotConfig.UnitType == UnitType.Reinforcements &&
			    unit.IsGuard() && team.GetGuardCount() <= 1)
			{
				UnitEns old = team.GetUnit(slot);
				if (old == null || old.IsLeader())
				{
					return Fail(result, "Unit_GuardRequire");
				}
			}

			// A non-zero OldSlot means the unit is already placed: a hero in another team fails,
			// the same slot fails, and any other slot returns as a move, skipping the checks
			// below.
			bool includeShare = unit.IsHero() || team.IsMultiPartMutex();
			(result.OldSlot, result.OldTeamNo) = GetSlotMulti(context, team, unit.IID, 0, includeShare);
			if (result.OldSlot != 0)
			{
				if (result.OldTeamNo != team.No && unit.IsHero())
				{
					return Fail(result, "Unit_UpMulti");
				}

				if (result.OldSlot == slot)
				{
					return Fail(result, slotConfig.UnitType == UnitType.Army ? "Army_Up_Same" : "Unit_Up_Same");
				}

				return result;
			}

			if (unit.IsHero())
			{
				(result.OldSlot, result.OldTeamNo) = GetSlotMulti(context, team, 0, unit.UnitId, true);
				if (result.OldSlot != 0)
				{
					return Fail(result, "Unit_Up_SameConfig");
				}
			}

			if (team.CheckFullUp(unit.Config().UnitType))
			{
				return Fail(result, "Unit_Upper");
			}

			error = team.CheckVoidClashRule(true);
			if (error != null)
			{
				return Fail(result, error);
			}

			if (!unit.CanTakeOn())
			{
				return Fail(result, "Unit_Cant_TakeOn");
			}

			// For this team number and unit type, the unit must be in the hero list of the current
			// secret map chapter.
			if (realTeam.No == 36 && unit.Type == 5)
			{
				List<long> heroList = player.SecretMapInfo.GetHeroList(player.SecretMapInfo.Chapter);
				if (heroList == null || !heroList.Contains(unit.IID))
				{
					return Fail(result, "Data_Error");
				}
			}

			return result;
		}

		public static string ValidateUnitEligibility(UnitEns unit, TeamEns team)
		{
			if (unit == null)
			{
				return "Unit_NoFound";
			}

			// && binds tighter than ||, so each link is tested on its own.
			if (unit.Link > 0 && team.HasUnit(unit.Link) || unit.Linked > 0 && team.HasUnit(unit.Linked))
			{
				return "Link_Only_One";
			}

			if (unit.SpiritRealmLinked > 0)
			{
				return "SpiritRealm_Link_Only_One";
			}

			return null;
		}

		private static (int, int) GetSlotMulti(TeamUnitUpRuleContext context, TeamEns team, long iid, int unitId,
			bool includeShare)
		{
			// A context delegate, when set, replaces the team's own lookup.
			if (context?.GetSlotMulti == null)
			{
				return team.GetSlotMulti(iid, unitId, includeShare);
			}

			return context.GetSlotMulti(team, iid, unitId, includeShare);
		}

		private static TeamUnitUpRuleResult Fail(TeamUnitUpRuleResult result, string error)
		{
			result.Error = error;
			return result;
		}
	}
}
