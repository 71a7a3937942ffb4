using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// What the team commands do to a team's slots beside TeamEnsExtension: clear it, take one slot out, swap two.
    /// </summary>
    public static class TeamEnsCommandExtension
    {
        public static bool IsEmpty(this TeamEns self)
        {
            return self.IID2Slot.Count == 0;
        }

        /// <summary>
        /// Takes every unit out of the team.
        /// </summary>
        public static void UnitDown(this TeamEns self)
        {
            self.IID2Slot.Clear();
            self.ID2Unit.Clear();
            self.Slots = new DData();
        }

        /// <summary>
        /// Takes the unit in the slot out of the team; nothing for an empty slot.
        /// </summary>
        public static void UnitDown(this TeamEns self, int slot)
        {
            UnitEns unit = self.GetUnit(slot);
            if (unit != null)
            {
                self.UnitDown(unit);
            }
        }

        /// <summary>
        /// The unit in fromSlot goes to toSlot, and the unit that held toSlot (if any) to fromSlot.
        /// </summary>
        public static void UnitSwap(this TeamEns self, UnitEns unit, int fromSlot, int toSlot)
        {
            UnitEns other = self.GetUnit(toSlot);
            self.UnitUp(toSlot, unit);
            if (other != null && other.IID != unit.IID)
            {
                self.UnitUp(fromSlot, other);
            }
        }

        /// <summary>
        /// Why the team may not take the shape, or null. No file shows a shape rule of a team (a guess: none).
        /// </summary>
        public static string CheckSetShape(this TeamEns self, int shapeId)
        {
            return null;
        }
    }
}
