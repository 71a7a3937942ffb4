/*
 * Singleton that holds the zone cup data and its chain timer. Disposal stops the timer before
 * disposing the data, nulls both so a repeat disposal skips them, then runs the base cleanup.
 */
namespace ETModel
{
    public class ZoneCupComponent : SingleComponent<ZoneCupComponent>
    {
        public ZoneCup Data;
        public ChainTimer Timer;

        protected override void OnDisposed()
        {
            this.Timer?.Dispose();
            this.Timer = null;
            this.Data?.Dispose();
            this.Data = null;
            base.OnDisposed();
        }
    }
}
