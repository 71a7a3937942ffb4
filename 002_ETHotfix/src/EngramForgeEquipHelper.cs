/*
 * Static checks for engram forge equipping, where each team type has slots 1 to 4, each holding a
 * parent item and possibly a child item. They validate and unlock slots, resolve a team type from
 * request fields, and detect another slot already using the same class. They also decide whether a
 * slot's parent allows a child. The scans read IIDs from EngramForgeInfo and resolve them through
 * EngramForgeItems.
 */
using ETModel;

namespace ETHotfix
{
    internal static class EngramForgeEquipHelper
    {
        public static bool IsValidSlot(int slot)
        {
            return slot >= 1 && slot <= 4;
        }

        public static bool IsSlotUnlocked(EngramForgeInfo info, int slot)
        {
            if (info == null || !IsValidSlot(slot))
                return false;

            var node = EngramForgeCustomConfigCategory.Instance.GetSlotNode(slot);
            // A slot without a node counts as locked. Otherwise it is open when it is free or when
            // its custom node is active.
            return node != null && (node.isFree || info.IsCustomActive(node.Id));
        }

        public static TeamType GetEquipTeamType(DData args)
        {
            // teamNo takes precedence; otherwise the first positive value of teamType, team and
            // type is used. Example: teamType 0 and team 3 give raw 3.
            var teamNo = args.QueryInt("teamNo", 0);
            if (teamNo > 0)
                return TeamConfig.GetTeamType(teamNo);

            var raw = args.QueryInt("teamType", 0);
            if (raw <= 0)
                raw = args.QueryInt("team", 0);
            if (raw <= 0)
                raw = args.QueryInt("type", 0);
            return EngramForgeInfoExtension.NormalizeEquipTeamType(ConvertToTeamType(raw));
        }

        private static TeamType ConvertToTeamType(int value)
        {
            // A value of 0 or below falls back to MAIN. A value with no role team config is cast
            // straight to TeamType, and one with a config is mapped through TeamConfig.
            if (value <= 0)
                return TeamType.MAIN;
            if (RoleTeamConfigCategory.Instance.GetConfig(value) == null)
                return (TeamType)value;
            return TeamConfig.GetTeamType(value);
        }

        public static bool HasSameClassEquipped(Role role, TeamType teamType, long iid, int classId, int ignoreSlot = 0)
        {
            if (role?.EngramForgeInfo == null || classId <= 0)
                return false;

            for (int slot = 1; slot <= 4; slot++)
            {
                // Skipping ignoreSlot and the item's own iid keeps a move or re-equip of the same
                // item from counting as a duplicate.
                if (slot == ignoreSlot)
                    continue;

                var equipped = role.EngramForgeInfo.GetEquipIid(teamType, slot);
                if (equipped <= 0 || equipped == iid)
                    continue;

                var item = role.EngramForgeItems.Get(equipped);
                if (item?.ClassId == classId)
                    return true;
            }
            return false;
        }

        public static bool HasSameClassOccupied(Role role, TeamType teamType, long iid, int classId, int ignoreSlot = 0)
        {
            if (role?.EngramForgeInfo == null || classId <= 0)
                return false;

            for (int slot = 1; slot <= 4; slot++)
            {
                if (slot == ignoreSlot)
                    continue;

                var parent = role.EngramForgeInfo.GetEquipIid(teamType, slot);
                if (parent > 0 && parent != iid)
                {
                    var item = role.EngramForgeItems.Get(parent);
                    if (item?.ClassId == classId)
                        return true;
                }

                // Unlike HasSameClassEquipped, child items also count here.
                var child = role.EngramForgeInfo.GetEquipChildIid(teamType, slot);
                if (child > 0 && child != iid)
                {
                    var item = role.EngramForgeItems.Get(child);
                    if (item?.ClassId == classId)
                        return true;
                }
            }
            return false;
        }

        public static bool CanEquipChild(Role role, TeamType teamType, int slot,
            out EngramForgeItemEns parent, out EngramForgeItemConfig parentConfig)
        {
            // Outputs start null so every early false leaves them defined. When the config forbids
            // a child, parent and parentConfig stay filled even though the result is false.
            parent = null;
            parentConfig = null;
            if (role?.EngramForgeInfo == null || !IsValidSlot(slot))
                return false;

            var parentIid = role.EngramForgeInfo.GetEquipIid(teamType, slot);
            if (parentIid <= 0)
                return false;

            parent = role.EngramForgeItems.Get(parentIid);
            if (parent == null)
                return false;

            parentConfig = EngramForgeItemConfigCategory.Instance.Get(parent.ClassId);
            return EngramForgeInfoExtension.CanEquipEngramForgeChild(parentConfig);
        }
    }
}
