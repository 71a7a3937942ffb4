using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A role's teams: finding or making a team by type or number, the teams' in-memory lookups
    /// (IID2Slot, ID2Unit from the Slots; LinkedList: the teams that link to a team), taking a unit
    /// out of every team, filling a team from the PvE team, and a team's show export.
    /// </summary>
    public static class TeamContainerExtension
    {
        public static void Awake(this TeamContainer self)
        {
            self.Bind();
        }

        public static void Bind(TeamContainer self, TeamEns entity, bool add)
        {
            if (add)
            {
                entity.IID2Slot.Clear();
                entity.ID2Unit.Clear();
                DData slots = entity.Slots;
                if (slots != null)
                {
                    foreach (string key in slots.Keys)
                    {
                        long iid = slots.QueryLong(key, 0);
                        UnitEns unit = self.Domain.GetUnit(iid);
                        if (unit == null)
                        {
                            continue;
                        }
                        entity.IID2Slot[iid] = UnitSlotConfig.KEY(key);
                        entity.ID2Unit[unit.UnitId] = iid;
                    }
                }
            }

            if (entity.LinkTeam > 0)
            {
                TeamEns link = self.Get(entity.LinkTeam);
                if (link != null)
                {
                    if (add)
                    {
                        (link.LinkedList ??= new System.Collections.Generic.HashSet<int>()).Add(entity.No);
                    }
                    else
                    {
                        link.LinkedList?.Remove(entity.No);
                    }
                }
            }
        }

        public static TeamEns Create(this TeamContainer self, TeamType teamType)
        {
            return self.Create(TeamConfig.GetTeam(teamType));
        }

        public static TeamEns Get(this TeamContainer self, TeamType teamType)
        {
            return self.Get(TeamConfig.GetTeam(teamType));
        }

        /// <summary>
        /// The role's team of that type, made when the role has none. Without a type: the main
        /// team (a guess: the callers that give none read the role's own lineup).
        /// </summary>
        public static TeamEns GetTeam(this Role self, TeamType teamType = TeamType.Main)
        {
            return self.Teams.Create(teamType);
        }

        public static TeamEns GetTeam(this Role self, int teamNo)
        {
            return self.Teams.Create(teamNo);
        }

        public static TeamEns GetTeam(this Player self, TeamType teamType = TeamType.Main)
        {
            return self.Role.GetTeam(teamType);
        }

        public static TeamEns GetTeam(this Player self, int teamNo)
        {
            return self.Role.GetTeam(teamNo);
        }

        public static bool ExistTeam(this Role self, TeamType teamType)
        {
            return self.Teams.Get(teamType) != null;
        }

        /// <summary>
        /// 下阵: takes the unit out of every team of the role.
        /// </summary>
        public static void TeamDown(this Role role, UnitEns unit)
        {
            foreach (DEntity entity in role.Teams.Values)
            {
                ((TeamEns)entity).UnitDown(unit);
            }
        }

        /// <summary>
        /// Puts the PvE team's units and shape in the team (made when missing). A team that already
        /// holds units keeps them unless force (what the callers' flag means is a guess: the REPL
        /// drops the team before it copies with it).
        /// </summary>
        public static TeamEns CopyFromPve(this TeamContainer self, int teamNo, bool force = false)
        {
            TeamEns team = self.Create(teamNo);
            if (!force && team.IID2Slot.Count > 0)
            {
                return team;
            }

            TeamEns pve = self.Get(TeamType.PvE);
            if (pve == null || pve == team)
            {
                return team;
            }

            foreach (UnitEns unit in new System.Collections.Generic.List<UnitEns>(UnitsOf(self.Domain, team)))
            {
                team.UnitDown(unit);
            }
            foreach (var kv in pve.IID2Slot)
            {
                UnitEns unit = self.Domain.GetUnit(kv.Key);
                if (unit != null)
                {
                    team.UnitUp(kv.Value, unit);
                }
            }
            team.Shape = pve.Shape;
            return team;
        }

        public static TeamEns CopyFromPve(this TeamContainer self, TeamType teamType, bool force = false)
        {
            return self.CopyFromPve(TeamConfig.GetTeam(teamType), force);
        }

        /// <summary>
        /// The teams that link to the team stop linking to it (they keep their own units).
        /// </summary>
        public static void ResetByLink(this TeamContainer self, int teamNo)
        {
            TeamEns team = self.Get(teamNo);
            if (team?.LinkedList == null)
            {
                return;
            }
            foreach (int no in new System.Collections.Generic.List<int>(team.LinkedList))
            {
                TeamEns linked = self.Get(no);
                if (linked != null)
                {
                    linked.LinkTeam = 0;
                }
            }
            team.LinkedList.Clear();
        }

        /// <summary>
        /// The team as others see it (a role's shown profile): its Shape, and SlotInfos, one entry a
        /// filled slot: the unit's show export plus its Slot, as TeamEnsExtension.ExportInfos does for
        /// a battle.
        /// </summary>
        public static void ExportForShow(this TeamEns self, DData data)
        {
            var slotInfos = self.ExportSlots(unit => unit.ExportForShow());
            data.Set("Shape", self.Shape);
            data.Set("SlotInfos", slotInfos);
        }

        private static System.Collections.Generic.IEnumerable<UnitEns> UnitsOf(Role role, TeamEns team)
        {
            foreach (long iid in team.IID2Slot.Keys)
            {
                UnitEns unit = role.GetUnit(iid);
                if (unit != null)
                {
                    yield return unit;
                }
            }
        }
    }
}
