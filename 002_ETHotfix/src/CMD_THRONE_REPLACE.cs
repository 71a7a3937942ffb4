/*
 * Places a unit into a chosen throne slot for message 1744, swapping with the current occupant.
 * After ThroneHelper validation it finds the throne already holding the unit and takes the unit
 * off there. The previous occupant of the target slot then moves into that vacated position, and
 * the unit goes into the target slot. Each moved unit gets RefreshThrone, and the swap is logged.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class CMD_THRONE_REPLACE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1744;
		}

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var throneId = args.QueryInt("throne");
			var slot     = args.QueryInt("slot");
			var unitId    = args.QueryLong("unit");


			var res = SingleComponent<ThroneHelper>.Instance.CheckUnitTakeOnThrone(player, unitId, throneId, slot);
            if (res != null) return ResponseUtil.CommonError(res);

            var throne = player.Thrones.Get(throneId);
            var list    = throne.Units;
            var prevUid = list[slot];

            // The unit is already in this slot, so nothing changes.
            if (prevUid == unitId)
            {
	            var msg0 = await ResponseUtil.SuccessTask();
	            return msg0;
            }

            var curPos = -1;
            ThroneEns findCurThrone = null;
            // If several thrones list the unit, the last one found wins.
            foreach (ThroneEns itThrone in player.Thrones.Values)
            {
	            if (itThrone.Units == null) continue;
	            if (!itThrone.Units.Contains(unitId)) continue;
				findCurThrone = itThrone;
                curPos   = itThrone.Units.IndexOf(unitId);
            }

            if (findCurThrone != null && curPos >= 0)
            {
                player.TakeOffThrone(findCurThrone.ClassId, unitId , false);
                player.GetUnit(unitId).RefreshThrone();
            }

            // An occupant id of 0 or below means the slot was empty; otherwise the occupant goes
            // to the unit's old place, or simply comes off when the unit held none.
            if (prevUid > 0)
            {
                player.TakeOffThrone(throneId, prevUid , false);
                if (findCurThrone != null)
                {
	                player.TakeOnThrone(findCurThrone.ClassId, curPos, prevUid);
                }
                player.GetUnit(prevUid).RefreshThrone();
            }

            player.TakeOnThrone(throneId, slot, unitId);
            player.GetUnit(unitId).RefreshThrone();
            DA.LogThroneReplace(throne, prevUid, unitId, slot);

            var msg = await ResponseUtil.SuccessTask();
            return msg;
        }
        
		
	}
}
