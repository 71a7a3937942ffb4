using ETModel;

namespace ETHotfix
{
    public static class ThroneEnsAttrExtension
    {
        /// <summary>
        /// The throne's attributes as its units carry them, built again (after its level or its
        /// injection changed): each unit on it refreshes its throne group.
        /// </summary>
        public static void RefreshThroneAttr(this ThroneEns self)
        {
            var units = self.Units;
            if (units == null)
            {
                return;
            }
            foreach (long iid in units)
            {
                if (iid <= 0) continue;
                self.Domain.UnitContainer.GetUnit(iid)?.RefreshThrone();
            }
        }
    }
}
