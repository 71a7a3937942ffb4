/*
 * Removes a unit from a throne for message 1743. It validates through ThroneHelper with slot 0,
 * records the unit's position, takes it off, refreshes the unit and logs the removal with that
 * position.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class CMD_THRONE_OFFUNIT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1743;
		}

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var throneId = args.QueryInt("throne");
            var unitId = args.QueryLong("unit");

            var res = SingleComponent<ThroneHelper>.Instance.CheckUnitTakeOnThrone(player, unitId, throneId, 0);
            if(res != null) return ResponseUtil.CommonError(res);

            var throne = player.Thrones.Get(throneId);
            if (throne == null) return ResponseUtil.CommonError("");
            // The position is read before TakeOffThrone so the log still gets the slot the unit
            // held.
            var index = throne.GetUnitPos(unitId);
            
            res = player.TakeOffThrone(throneId, unitId , false);
            if (res != null) return ResponseUtil.CommonError(res);
            
            player.GetUnit(unitId).RefreshThrone();
            DA.LogThroneOff(throne, unitId, index );

            var msg = await ResponseUtil.SuccessTask();
            return msg;
        }
        
	}
}
