/*
 * When a role enters the world and its player has resonance unlocked, refreshes hero resonance,
 * level limit and holy resonance; otherwise the handler does nothing.
 */
using ETModel;

namespace ETHotfix
{
    [AsyncEvent]
    public class EnterWorld_ResonanceInfo : AAsyncEvent<AsyncEvent.EnterWorld>
    {
        protected override async ETTask Run(AsyncEvent.EnterWorld arg)
        {
            if (arg.Role.Player.IsUnlockResonance())
            {
                arg.Role.ResonanceInfo.RefreshHeroResonance(true);
                arg.Role.ResonanceInfo.RefreshLevelLimit();
                arg.Role.Player.ResonanceInfo.RefreshHolyResonance(true);
            }
            // Only a completed task is awaited here, so the handler finishes synchronously.
            await ETTask.CompletedTask;
        }
    }
}
