/*
 * Handles message 1777, which uses the Patrol, DrawSub, Defend and Warehouse talents of the role's
 * relics. For each relic that exists and has a handler, it uses the talent once per pass until the
 * handler's CheckUse refuses. It then refreshes relic state and returns the role's exported bonus
 * data.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_RELIC_USE_ASS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1777;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            List<int> lt = new List<int>
            {
                (int)RelicTalent.Patrol, (int)RelicTalent.DrawSub, (int)RelicTalent.Defend, (int)RelicTalent.Warehouse
            };
            foreach (int i in lt)
            {
                ARelicHandler handler = RelicComponent.Instance.GetHandler(i);
                if (handler != null)
                {
                    RelicEns relic = role.GetRelic(i);
                    if (relic != null)
                    {
                        int times = 1;
                        // Arguments come from the relic's stored OldValue1 and OldValue2, not from
                        // the request.
                        int arg = relic.OldValue1;
                        int arg1 = relic.OldValue2;
                        string ret = null;
                        // One use per pass; the loop ends only when CheckUse returns an error, so
                        // it relies on that check failing once uses run out.
                        do
                        {
                            ret = handler.CheckUse(relic, times, arg);
                            if(ret == null) handler.Use(relic, times, arg, arg1);
                        } while (ret == null);
                    }
                }
            }
            role.Player.UpdateRelic();
            DData data = role.ExportBonus();
            return new DData("bonus", data);
        }
    }
}
