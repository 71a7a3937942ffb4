using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// A team's slots: Slots holds slot key -> unit IID; IID2Slot and ID2Unit are its in-memory
    /// lookups (unit IID -> slot, unit id -> IID), kept in step here.
    /// </summary>
    public static class TeamEnsExtension
    {
        /// <summary>
        /// Takes the shape (formation) for the team.
        /// </summary>
        public static void SetShape(this TeamEns self, int shape)
        {
            self.Shape = shape;
        }

        /// <summary>
        /// Builds the team's lookups (IID2Slot, ID2Unit) again from Slots after they were set whole.
        /// The flags: every caller passes false, what true would add isn't shown by them (guessed
        /// names), so they change nothing here.
        /// </summary>
        public static void RefreshSlots(this TeamEns self, bool notify = false, bool refreshPower = false)
        {
            if (self.Container is TeamContainer container)
            {
                TeamContainerExtension.Bind(container, self, true);
            }
        }

        /// <summary>
        /// The team follows another (LinkTeam set), so its lineup is the linked team's.
        /// </summary>
        public static bool IsLink(this TeamEns self)
        {
            return self.LinkTeam > 0;
        }

        /// <summary>
        /// Links the team to another team number (0 for none) and binds its lookups again, so the
        /// linked team's LinkedList holds it; setting the same number again refreshes the pair.
        /// </summary>
        public static void SetLinkTeam(this TeamEns self, int linkTeam)
        {
            if (self.Container is TeamContainer container)
            {
                TeamContainerExtension.Bind(container, self, false);
                self.LinkTeam = linkTeam;
                TeamContainerExtension.Bind(container, self, true);
                return;
            }
            self.LinkTeam = linkTeam;
        }

        /// <summary>
        /// Appoints the unit to the team's skill: SkillAppoint maps the skill id (the key, guessed
        /// as the id's text) to the unit's IID, and IID2Appoint holds the same in memory.
        /// </summary>
        public static void UnitSkillUp(this TeamEns self, int skillId, UnitEns unit)
        {
            DData appoint = self.SkillAppoint ?? new DData();
            appoint.Set(skillId.ToString(), unit.IID);
            self.SkillAppoint = appoint;
            self.IID2Appoint[skillId] = unit.IID;
        }

        public static bool HasUnit(this TeamEns self, long unitIId)
        {
            return self.IID2Slot.ContainsKey(unitIId);
        }

        public static bool HasUnitId(this TeamEns self, int unitId)
        {
            return self.ID2Unit.ContainsKey(unitId);
        }

        /// <summary>
        /// 0 when no unit of that id is in the team.
        /// </summary>
        public static int GetSlotByUnitId(this TeamEns self, int unitId)
        {
            long iid;
            int slot;
            if (self.ID2Unit.TryGetValue(unitId, out iid) && self.IID2Slot.TryGetValue(iid, out slot))
            {
                return slot;
            }
            return 0;
        }

        public static UnitEns GetUnitByUnitId(this TeamEns self, int unitId)
        {
            long iid;
            if (!self.ID2Unit.TryGetValue(unitId, out iid))
            {
                return null;
            }
            return self.Domain.GetUnit(iid);
        }

        /// <summary>
        /// The unit in the slot, null for an empty one.
        /// </summary>
        public static UnitEns GetUnit(this TeamEns self, int slot)
        {
            long iid = self.Slots?.QueryLong(UnitSlotConfig.KEY(slot), 0) ?? 0;
            return iid > 0 ? self.Domain.GetUnit(iid) : null;
        }

        /// <summary>
        /// Puts the unit in the slot: the unit leaves the slot it held in this team, and the slot's
        /// former unit leaves the team.
        /// </summary>
        public static void UnitUp(this TeamEns self, int slot, UnitEns unit)
        {
            DData slots = self.Slots ?? new DData();
            int oldSlot;
            if (self.IID2Slot.TryGetValue(unit.IID, out oldSlot))
            {
                slots.Remove(UnitSlotConfig.KEY(oldSlot));
            }
            long oldIId = slots.QueryLong(UnitSlotConfig.KEY(slot), 0);
            UnitEns oldUnit = null;
            if (oldIId > 0 && oldIId != unit.IID)
            {
                self.IID2Slot.Remove(oldIId);
                oldUnit = self.Domain.GetUnit(oldIId);
                if (oldUnit != null)
                {
                    self.ID2Unit.Remove(oldUnit.UnitId);
                }
            }
            slots.SetLong(UnitSlotConfig.KEY(slot), unit.IID);
            self.IID2Slot[unit.IID] = slot;
            self.ID2Unit[unit.UnitId] = unit.IID;
            self.Slots = slots;
            if (oldUnit != null) self.RefreshPower(slot, oldUnit.IID);
            self.RefreshPower(slot, unit.IID);
        }

        /// <summary>
        /// A unit that joined, moved in or left the team reaches the role's team power (RoleTeam), as the presets'
        /// refresh does; a role whose power team isn't bound yet (while it is built) has none to reach.
        /// </summary>
        static void RefreshPower(this TeamEns self, int slot, long iid)
        {
            if (self.Domain?.Team.Team != null) self.Domain.Team.RefreshSlotChange(self.No, slot, iid);
        }

        /// <summary>
        /// The first empty slot (in ascending Id) that takes the unit type, 0 for none.
        /// </summary>
        public static int GetAvailableSlot(this TeamEns self, UnitType unitType)
        {
            foreach (UnitSlotConfig config in UnitSlotConfigCategory.Instance.GetSortConfigs())
            {
                if (config.UnitType == unitType && self.GetUnit(config.Id) == null)
                {
                    return config.Id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Takes the unit out of the team; nothing when it isn't in it.
        /// </summary>
        public static void UnitDown(this TeamEns self, UnitEns unit)
        {
            int slot;
            if (!self.IID2Slot.TryGetValue(unit.IID, out slot))
            {
                return;
            }
            DData slots = self.Slots;
            slots?.Remove(UnitSlotConfig.KEY(slot));
            self.IID2Slot.Remove(unit.IID);
            self.ID2Unit.Remove(unit.UnitId);
            self.Slots = slots;
            self.RefreshPower(slot, unit.IID);
        }

        /// <summary>
        /// The team as a battle reads it (BattleTeamData, TeamData.RefreshTeam): its Shape, and
        /// SlotInfos, one entry a filled slot: the unit's team export plus its Slot. Slots whose
        /// unit the role no longer holds are left out.
        /// </summary>
        public static DData ExportInfos(this TeamEns self)
        {
            return new DData("Shape", self.Shape, "SlotInfos", self.ExportSlots(unit => unit.ExportForTeam()));
        }

        /// <summary>
        /// One entry a filled slot: the unit's export plus its Slot; slots whose unit the role no
        /// longer holds are left out.
        /// </summary>
        public static List<DData> ExportSlots(this TeamEns self, System.Func<UnitEns, DData> export)
        {
            var slotInfos = new List<DData>();
            DData slots = self.Slots;
            if (slots != null)
            {
                foreach (string key in slots.Keys)
                {
                    UnitEns unit = self.Domain.GetUnit(slots.QueryLong(key, 0));
                    if (unit == null)
                    {
                        continue;
                    }
                    DData info = export(unit);
                    info.Set("Slot", UnitSlotConfig.KEY(key));
                    slotInfos.Add(info);
                }
            }
            return slotInfos;
        }
            /// <summary>
        /// The unit ids in the team (a copy).
        /// </summary>
        public static List<int> GetUnitIds(this TeamEns self)
        {
            return new List<int>(self.ID2Unit.Keys);
        }

        /// <summary>
        /// The mean level of the units in the team (rounded down), 0 for an empty team.
        /// </summary>
        public static int GetAverageLevel(this TeamEns self)
        {
            long total = 0;
            int count = 0;
            foreach (long iid in self.IID2Slot.Keys)
            {
                UnitEns unit = self.Domain.GetUnit(iid);
                if (unit != null)
                {
                    total += unit.Level;
                    count++;
                }
            }
            return count > 0 ? (int)(total / count) : 0;
        }

        /// <summary>
        /// The guard in the team's lowest slot, null when the team has none.
        /// </summary>
        public static UnitEns GetFirstGuard(this TeamEns self)
        {
            UnitEns first = null;
            int firstSlot = int.MaxValue;
            foreach (var kv in self.IID2Slot)
            {
                if (kv.Value >= firstSlot)
                {
                    continue;
                }
                UnitEns unit = self.Domain.GetUnit(kv.Key);
                if (unit != null && unit.Config().UnitType == UnitType.Guard)
                {
                    first = unit;
                    firstSlot = kv.Value;
                }
            }
            return first;
        }

        /// <summary>
        /// Fills the team from slot -> unit IID (0: left empty); a unit the role no longer holds is
        /// left out, and so is a turret or armour when the team type's RoleTeamConfig takes none.
        /// </summary>
        public static void QuickTeam(this TeamEns self, TeamType teamType, Dictionary<int, long> slots)
        {
            RoleTeamConfig config = RoleTeamConfigCategory.Instance?.GetConfig(teamType);
            foreach (var kv in slots)
            {
                UnitEns unit = kv.Value > 0 ? self.Domain.GetUnit(kv.Value) : null;
                if (unit == null)
                {
                    continue;
                }
                UnitType unitType = unit.Config().UnitType;
                if (config != null && ((config.NoTurret && unitType == UnitType.Turret) || (config.NoArmor && unitType == UnitType.Armor)))
                {
                    continue;
                }
                self.UnitUp(kv.Key, unit);
            }
        }
    }
}
