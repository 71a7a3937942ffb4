/*
 * Implements the figure API on top of AreaFigureComponentSystem. Every override is a one-line
 * forward that passes the AreaFigureComponent singleton as the first argument and hands all other
 * arguments through unchanged. The methods come in two parallel families, ResolveAsync and
 * ResolveLatestAsync, with the same set of overload shapes. A caller picks the family and the
 * input shape, and the component system does the work. The singleton is read at each call rather
 * than stored, so the instance used is whichever is current when the call is made, and the
 * returned ETTask is the component system's own task.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    public partial class Api
    {
        public sealed partial class AreaFigureApi : Api.IFigureApi
        {
            /// <summary>
            /// Takes a list of model-info members directly; no guid selector is needed because the
            /// member objects themselves go to the component system.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync(IList<ETModel.RoleModelInfo> members)
            {
                return AreaFigureComponentSystem.ResolveAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, members);
            }

            /// <summary>
            /// Same shape for RoleFigureInfo members; the compiler picks between the two list
            /// overloads by the list's element type.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync(IList<ETModel.RoleFigureInfo> members)
            {
                return AreaFigureComponentSystem.ResolveAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, members);
            }

            /// <summary>
            /// Guid-keyed form: the resolver's parameters are arg, a guid string and a DData, so a
            /// caller can pass state through arg instead of capturing it in a closure.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, ETModel.DData> resolver, TArg arg)
            {
                return AreaFigureComponentSystem.ResolveAsync<TArg>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, guids, resolver, arg);
            }

            /// <summary>
            /// Two-state variant of the guid form; arg and arg2 are handed through in that order,
            /// matching the resolver's first two parameters.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, ETModel.DData> resolver, TArg arg, TArg2 arg2)
            {
                return AreaFigureComponentSystem.ResolveAsync<TArg, TArg2>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, guids, resolver, arg, arg2);
            }

            /// <summary>
            /// Source-keyed form: selector maps each source item to a guid string, and the
            /// resolver's parameters are the source item and a DData.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, ETModel.DData> resolver)
            {
                return AreaFigureComponentSystem.ResolveAsync<TSource>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, source, selector, resolver);
            }

            /// <summary>
            /// As the source form, with one extra state value placed first in the resolver's
            /// parameters.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, ETModel.DData> resolver, TArg arg)
            {
                return AreaFigureComponentSystem.ResolveAsync<TSource, TArg>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, source, selector, resolver, arg);
            }

            /// <summary>
            /// Adds a second state value, so the resolver's parameter order is arg, arg2, source
            /// item, DData.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, ETModel.DData> resolver, TArg arg, TArg2 arg2)
            {
                return AreaFigureComponentSystem.ResolveAsync<TSource, TArg, TArg2>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, source, selector, resolver, arg, arg2);
            }

            /// <summary>
            /// Single-guid form whose resolver takes the receiver, a guid and two ints; receiver is
            /// passed through exactly as given.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver)
            {
                return AreaFigureComponentSystem.ResolveAsync<T>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, guid, receiver, resolver);
            }

            /// <summary>
            /// Single-member forms for RoleModelInfo and RoleFigureInfo, matching the list
            /// overloads above.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync(ETModel.RoleModelInfo member)
            {
                return AreaFigureComponentSystem.ResolveAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, member);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveAsync(ETModel.RoleFigureInfo member)
            {
                return AreaFigureComponentSystem.ResolveAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, member);
            }

            /// <summary>
            /// The Latest family repeats every ResolveAsync shape one to one and only changes which
            /// component-system method is called.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync(IList<ETModel.RoleModelInfo> members)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, members);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync(IList<ETModel.RoleFigureInfo> members)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, members);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, ETModel.DData> resolver, TArg arg)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync<TArg>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, guids, resolver, arg);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, ETModel.DData> resolver, TArg arg, TArg2 arg2)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync<TArg, TArg2>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, guids, resolver, arg, arg2);
            }

            /// <summary>
            /// Source-keyed Latest form; selector and resolver behave as in the
            /// ResolveAsync&lt;TSource&gt; overload.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, ETModel.DData> resolver)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync<TSource>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, source, selector, resolver);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, ETModel.DData> resolver, TArg arg)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync<TSource, TArg>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, source, selector, resolver, arg);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, ETModel.DData> resolver, TArg arg, TArg2 arg2)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync<TSource, TArg, TArg2>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, source, selector, resolver, arg, arg2);
            }

            /// <summary>
            /// As the single-guid ResolveAsync&lt;T&gt;, but forwarding to
            /// ResolveLatestAsync&lt;T&gt; instead.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync<T>(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, guid, receiver, resolver);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync(ETModel.RoleModelInfo member)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, member);
            }

            /// <summary>
            /// Each override here needs a matching abstract or virtual member in IFigureApi, so
            /// adding a shape to either family means changing both classes.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETModel.ETTask ResolveLatestAsync(ETModel.RoleFigureInfo member)
            {
                return AreaFigureComponentSystem.ResolveLatestAsync(ETModel.SingleComponent<ETModel.AreaFigureComponent>.Instance, member);
            }
        }
    }
}
