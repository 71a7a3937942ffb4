/*
 * Undoes an energy link after CheckThroneTakeOffEnegy passes. The target's Inject and the source's
 * Injected are cleared together so the pair stays consistent, and the target's attributes are
 * recomputed.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_THRONE_ENERGYOFF : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.THRONE_ENERGYOFF;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("throne");
            int iid = args.QueryInt("inject");
            // 检查充能
            string valid = SingleComponent<ThroneHelper>.Instance.CheckThroneTakeOffEnegy(player, id, iid);
            if (valid != null) return ResponseUtil.CommonError(valid);
            var srcInner = player.Thrones.Get(iid);
            var src = player.Thrones.Get(id);
            src.Inject = 0;
            srcInner.Injected = false;
            // Only the target is refreshed, since it is the throne whose attributes depended on
            // the link.
            src.RefreshThroneAttr();

            //埋点日志
            DA.LogThroneEnergyOff(src, iid);

            return await ResponseUtil.SuccessTask();
        }
    }
}
