/*
 * Links the unit iid to the unit link. iid's Link is set to link, and link's Linked is set to iid.
 * Each unit may hold one outgoing and one incoming link, and a unit cannot link to itself. Quality
 * records are updated from the target unit's quality, and the reply carries the exported bonus,
 * plus a msg tip when LinkMutexUnit reports true.
 */
using DATA;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_UNIT_OTHERWORLD_LINK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_UNIT_OTHERWORLD_LINK;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("iid");
            long linked = args.QueryLong("link");

            if (iid == linked)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!player.ContainsUnit(iid) || !player.ContainsUnit(linked))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var nextUnit = player.GetUnit(linked);
            var iidUnit = player.GetUnit(iid);
            if (iidUnit.IsPartEx() || nextUnit.IsPartEx())
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // nextUnit.Linked above 0 means another unit already links to the target. iidUnit.Link
            // above 0 means the source already links somewhere. Either case is refused.
            if (nextUnit.Linked > 0)
            {
                return ResponseUtil.CommonError("Unit_Link_Other");
            }
            else if (iidUnit.Link > 0)
            {
                return ResponseUtil.CommonError("Unit_Linked");
            }

            DData bd = new DData();
            // The source unit goes through RebirthUnit before Link is set and its growth
            // refreshed. The returned string is not checked here.
            player.RebirthUnit(iid, false, true, true);
            iidUnit.Link = linked;
            iidUnit.RefreshGrow();


            nextUnit.Linked = iid;

            // UNIT_LINK_QUALITY keeps, per UnitId of the source, the highest target quality it has
            // ever been linked to. It is only raised, never lowered.
            int linkRecord = player.GetRecord(RoleRecordType.UNIT_LINK_QUALITY, iidUnit.UnitId);

            if (linkRecord.IsQualitySmaller(nextUnit.Quality))
            {
                player.SetRecord(RoleRecordType.UNIT_LINK_QUALITY, iidUnit.UnitId, nextUnit.Quality);
            }

            // A true result from LinkMutexUnit adds the Unit_Link_Dwon tip to the reply. The link
            // itself still stands.
            bool upToMax = player.LinkMutexUnit(iidUnit.IID);
            if(upToMax)
            {
                bd.Set("msg", TipKey.Unit_Link_Dwon);
            }

            // Guard and Charger sources also keep a type-specific link-quality record. Raising
            // either record recalculates the resonance level limit.
            if (iidUnit.Config().UnitType == UnitType.Guard)
            {
                var old = player.GetRecord(RoleRecordType.GUARD_LINK_QUALITY, iidUnit.UnitId);
                if (old.IsQualitySmaller(nextUnit.Quality))
                {
                    player.SetRecord(RoleRecordType.GUARD_LINK_QUALITY, iidUnit.UnitId, nextUnit.Quality);
                    player.Role.ResonanceInfo.RefreshLevelLimit();
                }
            }

            else if (iidUnit.Config().UnitType == UnitType.Charger)
            {
                var old = player.GetRecord(RoleRecordType.CHARGER_LINK_QUALITY, iidUnit.UnitId);
                if (old.IsQualitySmaller(nextUnit.Quality))
                {
                    player.SetRecord(RoleRecordType.CHARGER_LINK_QUALITY, iidUnit.UnitId, nextUnit.Quality);
                    player.Role.ResonanceInfo.RefreshLevelLimit();
                }
            }

            // The level limit is recalculated unconditionally at the end, even if no record
            // changed.
            player.Role.ResonanceInfo.RefreshLevelLimit();
            bd.Set("bonus", player.Role.ExportBonus());
            return bd;
        }
    }
}
