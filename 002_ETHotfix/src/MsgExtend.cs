using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The battle's message subscriptions by the subscriber's instance id (see BattleMsgExtend).
    /// </summary>
    public static class MsgExtend
    {
        /// <summary>
        /// Takes off every subscription of the battle part of that instance id (none when it is gone).
        /// </summary>
        public static void Clear(long instanceId)
        {
            (Game.EventSystem.Get(instanceId) as BattleComponent)?.ClearSubscriptions();
        }
    }
}
