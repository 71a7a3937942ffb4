/*
 * Makes throne `iid` the energy source of throne `id`. The link is stored as a pair: Inject on the
 * receiving throne holds the source id, and Injected on the source marks it as used. After
 * validation, the source is first cleared of every earlier tie: it is taken off units, loses its
 * own source, and is released from any throne it already powers. Then the target's previous
 * source, if any, is freed, and the new pair is written. Only the target's attributes are
 * refreshed after linking.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_THRONE_ENERGY : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.THRONE_ENERGY;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("throne");
            int iid = args.QueryInt("inject");
            // 检查充能
            string valid = SingleComponent<ThroneHelper>.Instance.CheckThroneEnergy(player, id, iid);
            if (valid != null) return ResponseUtil.CommonError(valid);
            var ent = player.Thrones.Get(iid);

            if (!ent.CheckEmpty())
            {
                // Each non-zero unit entry holding the source is taken off, and that unit's throne
                // state is refreshed. A zero entry is skipped.
                for (int i = 0, num = ent.Units.Count; i < num; i++)
                {
                    if (ent.Units[i] <= 0) continue;
                    player.TakeOffThrone(iid, ent.Units[i], false);
                    var unit = player.GetUnit(ent.Units[i]);
                    unit?.RefreshThrone();
                }
                ent.RefreshThroneAttr();
            }
            // If the source itself receives energy from throne t, that link is broken: t becomes
            // free again and the source's Inject is cleared.
            if (ent.Inject > 0)
            {
                int t = ent.Inject;
                var entInner = player.Thrones.Get(t);
                entInner.Injected = false;
                ent.Inject = 0;
                //埋点日志
                DA.LogThroneEnergyOff(ent, t);
            }
            // If the source already powers some throne, that throne is found through the source's
            // ClassId. It loses its source and its attributes are recomputed.
            if (ent.Injected)
            {
                // 返还充能
                var entInner = player.Thrones.GetInjectThrone(ent.ClassId);
                entInner.Inject = 0;
                ent.Injected = false;
                entInner.RefreshThroneAttr();
            }

            var src = player.Thrones.Get(id);
            // 如果已有充能，先解除原充能
            if (src.Inject > 0)
            {
                var targ = player.Thrones.Get(src.Inject);
                targ.Injected = false;
            }
            src.Inject = iid;
            ent.Injected = true;
            src.RefreshThroneAttr();

            //埋点日志
            DA.LogThroneEnergy(src);

            return await ResponseUtil.SuccessTask();
        }
    }
}
