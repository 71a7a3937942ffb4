/*
 * Game-server implementation of the legion API: each override forwards to LegionSystem with the
 * LegionComponent singleton, while the zone messaging helpers are inherited from ILegionApi.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public partial class Api
    {
        public sealed class GameLegionApi : Api.ILegionApi
        {
            public override ETModel.DData GetFigure(string guid)
            {
                return LegionSystem.GetFigure(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, guid);
            }

            public override void Resolve(ICollection<string> guids, Action<string, ETModel.DData> resolver)
            {
                LegionSystem.Resolve(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, guids, resolver);
            }

            public override void Resolve<T>(IList<T> source, Func<T, string> selector, Action<T, ETModel.DData> resolver)
            {
                LegionSystem.Resolve(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, source, selector, resolver);
            }

            /// <summary>
            /// SendRecord maps to LegionSystem.Record, and the params array is passed on as one
            /// array.
            /// </summary>
            public override void SendRecord(string type, string target, params object[] args)
            {
                LegionSystem.Record(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, type, target, args);
            }
        }
    }
}
