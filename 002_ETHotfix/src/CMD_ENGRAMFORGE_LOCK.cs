/*
 * Sets or clears the lock flag on one entry slot of an engram-forge item that the player owns. It
 * checks the feature unlock, that the item exists, that its config passes IsRebuildQuality, and
 * that the slot lies inside the config's entry count and already holds an entry. It then writes
 * the lock state through EngramForgeRebuildHelper.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_ENGRAMFORGE_LOCK : RoleCommand
    {
        public override ushort GetMsgID() { return 9714; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(164))
                return ResponseUtil.CommonError("Unlock_Function");

            long iid = args.QueryLong("iid", 0);
            int slot = args.QueryInt("slot", 0);
            bool want = args.QueryBoolean("lock", false);

            EngramForgeItemEns item = player.Role.EngramForgeItems.Get(iid);
            if (item == null)
                return ResponseUtil.CommonError("Data_Error");
            EngramForgeItemConfig cfg = EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
            // Slots are zero-based. With EntryNum 4, only slots 0 to 3 pass this check.
            if (!EngramForgeRebuildHelper.IsRebuildQuality(cfg) || slot < 0 || slot >= cfg.EntryNum)
                return ResponseUtil.CommonError("Data_Error");

            if (!EngramForgeRebuildHelper.HasEntry(item.Attrs, slot))
                return ResponseUtil.CommonError("Data_Error");

            List<int> locks = EngramForgeRebuildHelper.GetLockSlots(item.Attrs, cfg.EntryNum);
            bool already = locks.Contains(slot);
            // A new lock is refused once the lock count already equals EntryNum. Re-locking an
            // already locked slot, or any unlock, still passes.
            if (want && !already && locks.Count >= cfg.EntryNum)
                return ResponseUtil.CommonError("Data_Error");

            item.Attrs = EngramForgeRebuildHelper.SetLockState(item.Attrs, slot, want);
            // A pending rebuild result, when present, gets the same lock state, so both attribute
            // sets agree on which slots are locked.
            if (item.RebuildAttrs != null)
                item.RebuildAttrs = EngramForgeRebuildHelper.SetLockState(item.RebuildAttrs, slot, want);
            return ResponseUtil.Success;
        }
    }
}
