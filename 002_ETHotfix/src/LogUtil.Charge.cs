using ETModel;

namespace ETHotfix
{
    public static partial class LogUtil
    {
        /// <summary>
        /// A step of a charge order (built, paid, shipped) with the order as it is then.
        /// </summary>
        public static void LogCharge(Role role, DData order)
        {
            Write("charge", role, $"{order}");
        }

        /// <summary>
        /// As LogCharge, for a player who may be offline (the owner record of the order hash).
        /// </summary>
        public static void LogCharge(OrderComponent.Owner owner, DData order)
        {
            Log.Event("charge", $"{owner?.Guid} {owner?.Name} lv{owner?.Level} {order}");
        }
    }
}
