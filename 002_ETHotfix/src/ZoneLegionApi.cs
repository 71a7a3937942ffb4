/*
 * Zone-side implementation of the legion API: each override forwards to ZoneLegionComponentSystem
 * with the ZoneLegionComponent singleton, the counterpart of GameLegionApi's LegionSystem calls.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public partial class Api
    {
        public sealed class ZoneLegionApi : Api.ILegionApi
        {
            public override ETModel.DData GetFigure(string guid)
            {
                return ZoneLegionComponentSystem.GetFigure(ETModel.SingleComponent<ETModel.ZoneLegionComponent>.Instance, guid);
            }

            public override void Resolve(ICollection<string> guids, Action<string, ETModel.DData> resolver)
            {
                ZoneLegionComponentSystem.Resolve(ETModel.SingleComponent<ETModel.ZoneLegionComponent>.Instance, guids, resolver);
            }

            public override void Resolve<T>(IList<T> source, Func<T, string> selector, Action<T, ETModel.DData> resolver)
            {
                ZoneLegionComponentSystem.Resolve(ETModel.SingleComponent<ETModel.ZoneLegionComponent>.Instance, source, selector, resolver);
            }

            public override void SendRecord(string type, string target, params object[] args)
            {
                // SendRecord maps onto Record, passing type, target and the args array unchanged.
                ZoneLegionComponentSystem.Record(ETModel.SingleComponent<ETModel.ZoneLegionComponent>.Instance, type, target, args);
            }
        }
    }
}
