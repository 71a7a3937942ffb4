using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The rules a team keeps when units go up or down (TeamUnitUpRuleService, the team commands):
    /// its guards (slots 101 to 106, as the battle's TeamData counts them), its unit caps and shared
    /// teams from RoleTeamConfig, and the void clash teams' own rule.
    /// </summary>
    public static class TeamEnsRuleExtension
    {
        private const int GuardSlotFirst = 101;
        private const int GuardSlotLast = 106;

        /// <summary>
        /// The unit's slot in the team, 0 when it isn't in it.
        /// </summary>
        public static int GetSlot(this TeamEns self, long iid)
        {
            return self.IID2Slot.TryGetValue(iid, out int slot) ? slot : 0;
        }

        public static int GetGuardCount(this TeamEns self)
        {
            int count = 0;
            foreach (int slot in self.IID2Slot.Values)
            {
                if (slot >= GuardSlotFirst && slot <= GuardSlotLast)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A team of a shared set (RoleTeamConfig.Multi): every unit, not only heroes, stands in one
        /// team of the set at a time.
        /// </summary>
        public static bool IsMultiPartMutex(this TeamEns self)
        {
            return RoleTeamConfigCategory.Instance.GetConfig(self.No)?.IsMulti == true;
        }

        /// <summary>
        /// The unit's slot and team number: by instance (iid) or else by unit id, in this team and,
        /// with includeShare, in the other teams of its shared set; (0, 0) when it stands nowhere.
        /// </summary>
        public static (int, int) GetSlotMulti(this TeamEns self, long iid, int unitId, bool includeShare = false)
        {
            int slot = iid > 0 ? self.GetSlot(iid) : self.GetSlotByUnitId(unitId);
            if (slot != 0)
            {
                return (slot, self.No);
            }
            if (!includeShare)
            {
                return (0, 0);
            }

            RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(self.No);
            if (config?.IsMulti != true)
            {
                return (0, 0);
            }
            foreach (RoleTeamConfig other in config.MulitList)
            {
                if (other.Id == self.No)
                {
                    continue;
                }
                TeamEns team = self.Domain.Teams.Get(other.Id);
                (int, int) result = team == null ? (0, 0) : team.GetSlotMulti(iid, unitId, false);
                if (result.Item1 != 0)
                {
                    return result;
                }
            }
            return (0, 0);
        }

        /// <summary>
        /// No more units of that type may go up: with RoleTeamConfig.IsLimitNum, a positive HeroNum
        /// caps guards and chargers together, else GuardNum and ChargerNum cap each; NoTurret and
        /// NoArmor keep those out.
        /// </summary>
        public static bool CheckFullUp(this TeamEns self, UnitType type)
        {
            RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(self.No);
            if (config == null)
            {
                return false;
            }
            if (type == UnitType.Turret && config.NoTurret || type == UnitType.Armor && config.NoArmor)
            {
                return true;
            }
            if (!config.IsLimitNum || !type.IsHero())
            {
                return false;
            }

            int guards = 0, chargers = 0;
            foreach (long iid in self.IID2Slot.Keys)
            {
                UnitEns unit = self.Domain.GetUnit(iid);
                if (unit == null)
                {
                    continue;
                }
                UnitType unitType = unit.Config().UnitType;
                if (unitType == UnitType.Guard)
                {
                    guards++;
                }
                else if (unitType == UnitType.Charger)
                {
                    chargers++;
                }
            }

            if (config.HeroNum > 0)
            {
                return guards + chargers >= config.HeroNum;
            }
            return type == UnitType.Guard ? guards >= config.GuardNum : chargers >= config.ChargerNum;
        }

        /// <summary>
        /// The void clash teams (A, B and C) hold each unit but the castle in one of them only: a unit of
        /// this team that stands in another gives VoidClash_UnitEx. Other teams have no such rule (null).
        /// </summary>
        public static string CheckVoidClashRule(this TeamEns self, bool isUp)
        {
            TeamType type = (TeamType)self.No;
            if (type != TeamType.VoidClashA && type != TeamType.VoidClashB && type != TeamType.VoidClashC)
            {
                return null;
            }
            foreach (TeamType otherType in s_VoidClashTeams)
            {
                if (otherType == type)
                {
                    continue;
                }
                TeamEns other = self.Domain.Teams.Get((int)otherType);
                if (other == null)
                {
                    continue;
                }
                foreach (long iid in self.IID2Slot.Keys)
                {
                    // Not the castle: a role has one, and each team's battle needs it (VoidClashBattleField).
                    if (other.IID2Slot.ContainsKey(iid) && self.Domain.GetUnit(iid)?.IsCastle() != true)
                    {
                        return "VoidClash_UnitEx";
                    }
                }
            }
            return null;
        }

        private static readonly TeamType[] s_VoidClashTeams = { TeamType.VoidClashA, TeamType.VoidClashB, TeamType.VoidClashC };
    }
}
