using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A flying arrow: the unit that shot it (Owner) and its shot's data (DBean: speed, area,
    /// damage, release...), read by its ArrowPathComponent.
    /// </summary>
    public class ArrowUnit : BaseUnit
    {
        public SubUnit Owner;

        public DData DBean;

        protected override void OnDisposed()
        {
            Owner = null;
            DBean = null;
            base.OnDisposed();
        }
    }
}
