/*
 * Exposes figure lookups (DData records, names, icon and frame numbers) and resolve callbacks
 * through one abstract contract, IFigureApi, with three sealed implementations. Each
 * implementation forwards its overrides unchanged to a different singleton component:
 * FigureComponent, ZoneFigureComponent or AreaFigureComponent. Code holding an IFigureApi
 * reference can therefore switch between these back ends without changing its call sites. The base
 * class also has long-keyed helpers that build a string key from an actor id with RadixHelper.UID
 * and reuse the chosen subclass's string overload. None of these classes keeps state of its own;
 * each forwarding call reads SingleComponent<T>.Instance at the moment it runs.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    public partial class Api
    {
        public abstract class IFigureApi
        {
            /// <summary>
            /// GetAsync and GetLatestAsync have the same shape but reach separately named component
            /// methods; nothing here falls back from one to the other, so a caller that wants the
            /// Latest path must ask for it explicitly.
            /// </summary>
            public abstract ETTask<DData> GetAsync(string guid);
            /// <summary>
            /// Takes a batch of guids and completes with no result value, so callers await it and
            /// then read data through the other members.
            /// </summary>
            public abstract ETTask RefreshLatestAsync(IEnumerable<string> guids);
            public abstract ETTask<DData> GetLatestAsync(string guid);
            /// <summary>
            /// Single-field lookups for one guid: the name comes back as a string, and the icon and
            /// frame come back as int values.
            /// </summary>
            public abstract ETTask<string> GetNameAsync(string guid);
            public abstract ETTask<int> GetIconAsync(string guid);
            public abstract ETTask<int> GetFrameAsync(string guid);

            /// <summary>
            /// The role-type overloads take the member objects themselves and return a plain ETTask
            /// with no result, so the objects passed in are the caller's only handle on what was
            /// resolved.
            /// </summary>
            public abstract ETTask ResolveAsync(RoleModelInfo member);
            public abstract ETTask ResolveAsync(RoleFigureInfo member);
            /// <summary>
            /// The list forms take IList rather than IEnumerable. A List&lt;RoleModelInfo&gt; binds
            /// here at compile time, but a plain IEnumerable of the same items matches no list
            /// overload.
            /// </summary>
            public abstract ETTask ResolveAsync(IList<RoleModelInfo> members);
            public abstract ETTask ResolveAsync(IList<RoleFigureInfo> members);

            /// <summary>
            /// Callback overloads: the guid sequence is paired with a resolver plus one or two
            /// caller-supplied state values. The resolver's parameter list has room for that state,
            /// a guid and a DData, so a caller can pass context explicitly instead of capturing it
            /// in a closure.
            /// </summary>
            public abstract ETTask ResolveAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg);
            public abstract ETTask ResolveAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2);
            /// <summary>
            /// Source overloads: the selector maps each item to its guid, and the resolver's
            /// parameters pair that item with a DData, so callers keep their own element type. For
            /// example, with a source of players and the selector p =&gt; p.Guid, the resolver is
            /// typed Action&lt;Player, DData&gt;.
            /// </summary>
            public abstract ETTask ResolveAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver);
            public abstract ETTask ResolveAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg);
            public abstract ETTask ResolveAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2);
            /// <summary>
            /// Single-guid form whose callback takes the receiver, a string and two int values
            /// instead of a DData; the receiver is handed over as a typed argument rather than
            /// captured.
            /// </summary>
            public abstract ETTask ResolveAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver);
            /// <summary>
            /// ResolveLatestAsync repeats every ResolveAsync overload one for one with identical
            /// parameters. In GameFigureApi and ZoneFigureApi the two families differ only in which
            /// component method they forward to.
            /// </summary>
            public abstract ETTask ResolveLatestAsync(RoleModelInfo member);
            public abstract ETTask ResolveLatestAsync(RoleFigureInfo member);
            public abstract ETTask ResolveLatestAsync(IList<RoleModelInfo> members);
            public abstract ETTask ResolveLatestAsync(IList<RoleFigureInfo> members);

            public abstract ETTask ResolveLatestAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg);
            public abstract ETTask ResolveLatestAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2);
            public abstract ETTask ResolveLatestAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver);
            public abstract ETTask ResolveLatestAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg);
            public abstract ETTask ResolveLatestAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2);
            public abstract ETTask ResolveLatestAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver);

            /// <summary>
            /// Actor-id helpers: these are not virtual, so they behave the same in every subclass.
            /// Each passes RadixHelper.UID(actorId) to the matching abstract guid overload; for
            /// example, GetAsync(someActorId) ends in the subclass's GetAsync(string). Only Get,
            /// GetLatest, GetName, GetIcon and GetFrame have such helpers, so Resolve calls still
            /// need a guid.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<DData> GetAsync(long actorId) => GetAsync(RadixHelper.UID(actorId));
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<DData> GetLatestAsync(long actorId) => GetLatestAsync(RadixHelper.UID(actorId));
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<string> GetNameAsync(long actorId) => GetNameAsync(RadixHelper.UID(actorId));
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<int> GetIconAsync(long actorId) => GetIconAsync(RadixHelper.UID(actorId));
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<int> GetFrameAsync(long actorId) => GetFrameAsync(RadixHelper.UID(actorId));
        }

        /// <summary>
        /// Game-level back end: every override forwards its arguments unchanged to the same-named
        /// method on SingleComponent&lt;FigureComponent&gt;.Instance. It adds no checks, caching or
        /// conversion, so null handling, duplicate guids and errors behave however FigureComponent
        /// handles them.
        /// </summary>
        public sealed class GameFigureApi : IFigureApi
        {
            /// <summary>
            /// Instance is read on each call rather than stored in a field, so this object never
            /// holds a component reference and always reaches whichever instance SingleComponent
            /// exposes at call time.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<DData> GetAsync(string guid) => SingleComponent<FigureComponent>.Instance.GetAsync(guid);
            /// <summary>
            /// AggressiveInlining is only a hint. Because the class is sealed, a call made through
            /// a GameFigureApi-typed reference can be devirtualized and this forwarder inlined,
            /// while calls through IFigureApi are ordinarily virtual calls.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> GetFrameAsync(string guid) => SingleComponent<FigureComponent>.Instance.GetFrameAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> GetIconAsync(string guid) => SingleComponent<FigureComponent>.Instance.GetIconAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<string> GetNameAsync(string guid) => SingleComponent<FigureComponent>.Instance.GetNameAsync(guid);
            /// <summary>
            /// Returns the component's task directly instead of awaiting it, so no extra async
            /// state machine is created at this layer and a fault in that task surfaces where the
            /// caller awaits it.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask RefreshLatestAsync(IEnumerable<string> guids) => SingleComponent<FigureComponent>.Instance.RefreshLatestAsync(guids);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<DData> GetLatestAsync(string guid) => SingleComponent<FigureComponent>.Instance.GetLatestAsync(guid);

            /// <summary>
            /// The two list overloads differ only by element type, and each binds to the component
            /// overload with the same element type.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(IList<RoleModelInfo> members) => SingleComponent<FigureComponent>.Instance.ResolveAsync(members);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(IList<RoleFigureInfo> members) => SingleComponent<FigureComponent>.Instance.ResolveAsync(members);

            /// <summary>
            /// Generic type arguments are inferred from the parameters and carried through to the
            /// component's overload, so TArg and TArg2 keep their static types end to end with no
            /// boxing added here.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg) => SingleComponent<FigureComponent>.Instance.ResolveAsync(guids, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<FigureComponent>.Instance.ResolveAsync(guids, resolver, arg, arg2);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver) => SingleComponent<FigureComponent>.Instance.ResolveAsync(source, selector, resolver);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg) => SingleComponent<FigureComponent>.Instance.ResolveAsync(source, selector, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<FigureComponent>.Instance.ResolveAsync(source, selector, resolver, arg, arg2);
            /// <summary>
            /// Receiver and callback are passed on exactly as given; this layer puts nothing
            /// between the component and the callback.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver) => SingleComponent<FigureComponent>.Instance.ResolveAsync(guid, receiver, resolver);

            /// <summary>
            /// A single RoleModelInfo or RoleFigureInfo binds to these overloads rather than to the
            /// list forms, because a lone member does not convert to IList.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(RoleModelInfo member) => SingleComponent<FigureComponent>.Instance.ResolveAsync(member);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(RoleFigureInfo member) => SingleComponent<FigureComponent>.Instance.ResolveAsync(member);

            /// <summary>
            /// The Latest list forms bind by element type in the same way as the ResolveAsync list
            /// forms above, but they forward to the component's ResolveLatestAsync.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(IList<RoleModelInfo> members) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(members);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(IList<RoleFigureInfo> members) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(members);

            /// <summary>
            /// Each generic Latest overload hands its selector, resolver and state values to the
            /// component in the same order it received them, matching its ResolveAsync counterpart
            /// parameter for parameter.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(guids, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(guids, resolver, arg, arg2);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(source, selector, resolver);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(source, selector, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(source, selector, resolver, arg, arg2);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(guid, receiver, resolver);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(RoleModelInfo member) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(member);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(RoleFigureInfo member) => SingleComponent<FigureComponent>.Instance.ResolveLatestAsync(member);
        }

        /// <summary>
        /// Zone back end: the same 26 forwarding overrides as GameFigureApi, each aimed at
        /// SingleComponent&lt;ZoneFigureComponent&gt;.Instance instead. Replacing a GameFigureApi
        /// with a ZoneFigureApi changes the data source while the calls stay the same.
        /// </summary>
        public sealed class ZoneFigureApi : IFigureApi
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<DData> GetAsync(string guid) => SingleComponent<ZoneFigureComponent>.Instance.GetAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> GetFrameAsync(string guid) => SingleComponent<ZoneFigureComponent>.Instance.GetFrameAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> GetIconAsync(string guid) => SingleComponent<ZoneFigureComponent>.Instance.GetIconAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<string> GetNameAsync(string guid) => SingleComponent<ZoneFigureComponent>.Instance.GetNameAsync(guid);
            /// <summary>
            /// Refreshing goes through the zone component only; nothing in this code passes the
            /// guids on to the game or area components.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask RefreshLatestAsync(IEnumerable<string> guids) => SingleComponent<ZoneFigureComponent>.Instance.RefreshLatestAsync(guids);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<DData> GetLatestAsync(string guid) => SingleComponent<ZoneFigureComponent>.Instance.GetLatestAsync(guid);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(IList<RoleModelInfo> members) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(members);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(IList<RoleFigureInfo> members) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(members);

            /// <summary>
            /// The state-carrying overloads forward arg and arg2 untouched, so their order and
            /// types reach ZoneFigureComponent exactly as the caller supplied them.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(guids, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(guids, resolver, arg, arg2);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(source, selector, resolver);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(source, selector, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(source, selector, resolver, arg, arg2);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(guid, receiver, resolver);

            /// <summary>
            /// Like the other overrides, the single-member forms add no argument checks of their
            /// own; a null member goes straight to ZoneFigureComponent.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(RoleModelInfo member) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(member);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveAsync(RoleFigureInfo member) => SingleComponent<ZoneFigureComponent>.Instance.ResolveAsync(member);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(IList<RoleModelInfo> members) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(members);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(IList<RoleFigureInfo> members) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(members);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TArg>(IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(guids, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TArg, TArg2>(IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(guids, resolver, arg, arg2);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TSource>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(source, selector, resolver);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TSource, TArg>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(source, selector, resolver, arg);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<TSource, TArg, TArg2>(IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(source, selector, resolver, arg, arg2);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync<T>(string guid, T receiver, Action<T, string, int, int> resolver) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(guid, receiver, resolver);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(RoleModelInfo member) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(member);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask ResolveLatestAsync(RoleFigureInfo member) => SingleComponent<ZoneFigureComponent>.Instance.ResolveLatestAsync(member);
        }

        public sealed partial class AreaFigureApi : IFigureApi
        {
            /// <summary>
            /// Area back end: GetAsync, GetFrameAsync, GetIconAsync, GetNameAsync,
            /// RefreshLatestAsync and GetLatestAsync forward to
            /// SingleComponent&lt;AreaFigureComponent&gt;.Instance with the same pass-through
            /// behavior as the other two classes.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<DData> GetAsync(string guid) => SingleComponent<AreaFigureComponent>.Instance.GetAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> GetFrameAsync(string guid) => SingleComponent<AreaFigureComponent>.Instance.GetFrameAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> GetIconAsync(string guid) => SingleComponent<AreaFigureComponent>.Instance.GetIconAsync(guid);
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<string> GetNameAsync(string guid) => SingleComponent<AreaFigureComponent>.Instance.GetNameAsync(guid);
            /// <summary>
            /// Returns the area component's task as is, so completion and any fault come straight
            /// from AreaFigureComponent.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask RefreshLatestAsync(IEnumerable<string> guids) => SingleComponent<AreaFigureComponent>.Instance.RefreshLatestAsync(guids);
            /// <summary>
            /// The inherited long-keyed helpers reach these overrides too; for example,
            /// GetLatestAsync(actorId) on an AreaFigureApi arrives here after RadixHelper.UID
            /// builds the guid.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<DData> GetLatestAsync(string guid) => SingleComponent<AreaFigureComponent>.Instance.GetLatestAsync(guid);
        }
    }
}
