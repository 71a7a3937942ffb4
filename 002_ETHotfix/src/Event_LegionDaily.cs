using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A new game day turns the day of this server's legions (LegionSystem.OnDaily: today's activity becomes
    /// yesterday's, which the legion war's match reads), which no file ran.
    /// </summary>
    [Event("Daily")]
    public class Event_LegionDaily : AEvent
    {
        public override void Run()
        {
            SingleComponent<LegionComponent>.Instance?.OnDaily();
        }
    }
}
