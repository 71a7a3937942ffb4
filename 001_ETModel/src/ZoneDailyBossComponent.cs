/*
 * Singleton that carries only a version number; its disposal just calls the base class.
 */
namespace ETModel
{
    public class ZoneDailyBossComponent : SingleComponent<ZoneDailyBossComponent>
    {
        public long Version;

        protected override void OnDisposed()
        {
            base.OnDisposed();
        }
    }
}
