/*
 * Assigns resonance equip groups to several units in one request. "s" maps unit keys to group
 * values and "t" gives the equip type. Each pair is checked by CheckUnitEquipGroup. Accepted pairs
 * are stored and refresh that unit's equips, rejected pairs are skipped, and the reply is success
 * either way.
 */
namespace ETHotfix
{
    using ETModel;

    public class CMD_RESONATE_EQUIP_GROUP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2112;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonance())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            EquipType type = args.QueryEnum<EquipType>("t");
            var ids = args.QueryData("s");
            int idsCount = ids?.Count ?? 0;
            // A missing or empty map returns success with nothing changed.
            if (idsCount <= 0)
            {
                return ResponseUtil.Success;
            }
            foreach (var kv in ids)
            {
                var key = kv.Key;
                // The same key is decoded to a uid for the resonance calls but passed raw to
                // GetUnit.
                var uid = RadixHelper.UID(key);
                var value = ids.QueryInt(key);
                string error = player.ResonanceInfo.CheckUnitEquipGroup(uid, value);
                if (null == error)
                {
                    var unit = player.GetUnit(key);
                    player.ResonanceInfo.SetEquipGroup(type, uid, value);
                    unit.RefreshAllEquips();
                }
            }

            return ResponseUtil.Success;
        }
    }
}
