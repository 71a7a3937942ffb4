/*
 * Puts a unit into a throne slot for message 1742. After ThroneHelper validation it clears any
 * injection on the target throne, removes the unit from wherever it sits, places it in the slot,
 * refreshes it and logs the placement.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class CMD_THRONE_SETUNIT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1742;
		}

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var key     = args.QueryInt("throne");
			var pos     = args.QueryInt("slot");
            var unitId = args.QueryLong("unit");

			var res = SingleComponent<ThroneHelper>.Instance.CheckUnitTakeOnThrone(player, unitId, key, pos);
            if (res != null) return ResponseUtil.CommonError(res);

            var throne = player.Thrones.Get(key);
            // For an injected throne, jing's Inject is zeroed, the flag is cleared and jing's
            // attributes are recomputed.
            if (throne.Injected)
            {
                var jing = player.Thrones.GetInjectThrone(key);
                jing.Inject   = 0;
                throne.Injected = false;
                jing.RefreshThroneAttr();
            }

            player.TakeOffThrone(unitId, false);
            player.TakeOnThrone(key, pos, unitId);
            player.GetUnit(unitId).RefreshThrone();
            DA.LogThroneOn( player.Thrones.Get(key), unitId, pos);

            var msg = await ResponseUtil.SuccessTask();
            return msg;
        }
        
        
    }
}
